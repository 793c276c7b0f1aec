namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// A page a site scan found.
    /// </summary>
    public class SitePage
    {
        /// <summary>
        /// How the page answered.
        /// </summary>
        public enum Status
        {
            Exiting,
            Missing,
            Error,
            Masked
        }

        #region Properties
        /// <summary>
        /// The address that answered.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// The text the page was first linked with.
        /// </summary>
        public string Name { get; set; }

        public Status PageStatus { get; set; }
        #endregion Properties
    }
}
