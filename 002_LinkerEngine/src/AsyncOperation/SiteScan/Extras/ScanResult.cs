using System.Collections.Generic;

namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// Report a site scan builds of the pages it found (IScanResult.Report).
    /// </summary>
    public class ScanResult
    {
        #region Data Members
        private readonly List<SitePage> _lstPages = new List<SitePage>();
        #endregion Data Members

        #region Properties
        /// <summary>
        /// The pages in the order they were found.
        /// </summary>
        public List<SitePage> Pages
        {
            get { return _lstPages; }
        }
        #endregion Properties
    }
}
