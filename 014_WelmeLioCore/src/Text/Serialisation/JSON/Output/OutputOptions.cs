namespace WelmeLio.Core.Text.Serialisation.JSON.Output
{
    /// <summary>
    /// How JSON text is written
    /// </summary>
    public class OutputOptions
    {
        #region Fields

        private bool _bUseExtensions = true;

        #endregion

        #region Properties

        /// <summary>
        /// Write the type names that abstract and object members need to be read back; false
        /// gives plain standard JSON
        /// </summary>
        public bool UseExtensions
        {
            get { return _bUseExtensions; }
            set { _bUseExtensions = value; }
        }

        #endregion
    }
}
