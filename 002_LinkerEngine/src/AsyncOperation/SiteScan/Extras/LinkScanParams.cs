namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// Parameters a site scan runs with; a scan result keeps them (IResultScan.Params).
    /// </summary>
    public class LinkScanParams
    {
        #region Data Members
        private readonly string _strStartURL;
        private readonly int _intPageLimit;
        #endregion Data Members

        #region Constructors
        public LinkScanParams(string strStartURL, int intPageLimit)
        {
            _strStartURL = strStartURL;
            _intPageLimit = intPageLimit;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The page the scan starts at; its host is the site.
        /// </summary>
        public string StartURL
        {
            get { return _strStartURL; }
        }

        /// <summary>
        /// The most pages the scan fetches, the start page included.
        /// </summary>
        public int PageLimit
        {
            get { return _intPageLimit; }
        }
        #endregion Properties
    }
}
