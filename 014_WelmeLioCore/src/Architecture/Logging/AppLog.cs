namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// The application's log
    /// </summary>
    public static class AppLog
    {
        #region Fields

        private static readonly LogOutput _loOutput = new LogOutput();

        #endregion

        #region Properties

        /// <summary>
        /// Where the application writes its log messages
        /// </summary>
        public static LogOutput Output
        {
            get { return _loOutput; }
        }

        #endregion
    }
}
