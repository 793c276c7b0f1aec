namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// A page a site scan found.
    /// </summary>
    public class SitePage
    {
        #region enum Status
        /// <summary>
        /// How a scanned page answered: there, not found (404), failed; Masked is not set by the
        /// scan.
        /// </summary>
        public enum Status
        {
            Exiting,
            Missing,
            Error,
            Masked
        }
        #endregion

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
