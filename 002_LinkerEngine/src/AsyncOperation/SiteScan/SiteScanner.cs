using System;
using System.Linq;
using Linker.Engine.AsyncOperation.OnlineAquisition;
using Linker.Engine.AsyncOperation.SiteScan.Events;
using Linker.Engine.AsyncOperation.SiteScan.Extras;
using Linker.Engine.AsyncOperation.SiteScan.Interface;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator;

namespace Linker.Engine.AsyncOperation.SiteScan
{
    /// <summary>
    /// Scans the site of the start page through the acquisition manager's page fetch and builds
    /// the report of the pages found, raising PageUpdate for each (on the fetch threads).
    /// </summary>
    public class SiteScanner : IScanResult, IResultScan
    {
        #region Data Members
        private readonly LinkScanParams _linkScanParams;
        private readonly ScanResult _scanResult = new ScanResult();
        private string _strResponseURL;
        #endregion Data Members

        #region Events
        public event PageUpdateEventHandler PageUpdate;
        #endregion Events

        #region Constructors
        public SiteScanner(LinkScanParams linkScanParams)
        {
            _linkScanParams = linkScanParams;
        }
        #endregion Constructors

        #region Properties
        public LinkScanParams Params
        {
            get { return _linkScanParams; }
        }

        public ScanResult Report
        {
            get { return _scanResult; }
        }

        /// <summary>
        /// The start address of the scan.
        /// </summary>
        public string URL
        {
            get { return _linkScanParams.StartURL; }
        }

        /// <summary>
        /// The address the start page answered from.
        /// </summary>
        public string ResponseURL
        {
            get { return _strResponseURL; }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Starts the scan; actComplete gets the tracker, whose Result is this scanner, once
        /// every page found is in the report.
        /// </summary>
        public ITracker StartScan(AquisitionManager aquisitionManager, Action<ITracker> actComplete)
        {
            return new SiteLinkIterator(aquisitionManager.FetchPage, aquisitionManager.MIMETypes, this, _linkScanParams.PageLimit).Start(_linkScanParams.StartURL, actComplete);
        }

        /// <summary>
        /// A page that answers from an address already reported (a redirect) updates that entry.
        /// </summary>
        public void ProcessPage(IResultBase resultPage, string strName)
        {
            if (_strResponseURL == null)
                _strResponseURL = resultPage.ResponseURL;

            ResultError resultError = resultPage as ResultError;
            SitePage.Status status = resultError == null ? SitePage.Status.Exiting
                : resultError.Status == ResponseStatus.NotFound ? SitePage.Status.Missing : SitePage.Status.Error;

            SitePage sitePage = _scanResult.Pages.FirstOrDefault(page => page.URL == resultPage.ResponseURL);
            ChangeType changeType = ChangeType.Updated;
            if (sitePage == null)
            {
                sitePage = new SitePage { URL = resultPage.ResponseURL, Name = strName };
                _scanResult.Pages.Add(sitePage);
                changeType = ChangeType.Added;
            }
            else if (string.IsNullOrEmpty(sitePage.Name))
            {
                sitePage.Name = strName;
            }
            sitePage.PageStatus = status;

            PageUpdate?.Invoke(this, new PageUpdateEventArgs(changeType, sitePage));
        }
        #endregion Methods
    }
}
