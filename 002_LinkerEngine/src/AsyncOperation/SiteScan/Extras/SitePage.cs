namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// A page a site scan found.
    /// </summary>
    public class SitePage
    {
        #region enum Status
        /// <summary>
        /// How a scanned page stands against the document's links.
        /// </summary>
        public enum Status
        {
            Exiting,
            Missing,
            Error,
            Masked
        }
        #endregion
    }
}
