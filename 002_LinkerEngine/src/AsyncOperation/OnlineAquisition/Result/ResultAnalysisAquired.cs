/*
 * Builds a PageInfo record for one fetched HTML page. At initialisation it registers a
 * PageInfoProcessor with the base page processing, so the parse fills in the title, meta and link
 * data. On completion it marks the page online and records the check time, content type and load
 * time. PageInfo stays null until the fetch initialises.
 */
using System;
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Result
{
    public class ResultAnalysisAquired : ResultProcessPageList
    {
        private readonly AquisitionParams _aquisitionParams;

        private PageInfo _pageInfo;
        private PageInfoProcessor _infoProcessor;

        internal ResultAnalysisAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams)
            : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public PageInfo PageInfo
        {
            get { return _pageInfo; }
        }

        protected override void OnFetchInitialise()
        {
            // The processor writes into this same PageInfo instance, so everything it parses lands
            // in the object the PageInfo property returns. It is registered before
            // base.OnFetchInitialise runs.
            _pageInfo = new PageInfo(URL, ResponseURL);
            AppLog.Output.WriteInformation(string.Concat("Checking '", _pageInfo.PageUrl, "'."), "Page Update");
            _infoProcessor = new PageInfoProcessor(_pageInfo);
            AddProcessor(_infoProcessor);
            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            AppLog.Output.WriteInformation(string.Concat("Checked '", _pageInfo.PageUrl, "'."), "Page Update");
            // Reaching completion is taken to mean both the site and the page are online.
            // DateLastCheck uses local time, and PageLoadTime takes the fetch Duration.
            _pageInfo.SiteStatus = OnlineState.Online;
            _pageInfo.PageStatus = OnlineState.Online;
            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;
            _pageInfo.PageLoadTime = Duration;      
            base.OnFetchComplete();
        }
    }
}
