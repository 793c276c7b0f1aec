using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using System;
using System.Drawing.Imaging;
using System.IO;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Result
{
    /// <summary>
    /// Analyses a fetched page, optionally extracts its content and passes the page state on to the exchange
    /// </summary>
    public class ResultPageAnalysis : ResultProcessPageList
    {
        #region Fields

        /// <summary>
        /// Populated only between OnFetchInitialise and OnFetchComplete.
        /// </summary>
        private readonly PageInfoParams _pageParams;
        private PageInfo _pageInfo;
        private PageInfoProcessor _infoProcessor;
        /// <summary>
        /// Stays null when content is not requested; ContentExtractComplete uses that null to skip
        /// extraction.
        /// </summary>
        private HTMLDocument _htmlDocument;
        private MetaContentAnalyser _contentAnalyser;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the ResultPageAnalysis class
        /// </summary>
        /// <param name="resourceReader">The responsible Fetch Operation</param>
        /// <param name="pageParams">Parameters for the analysis</param>
        internal ResultPageAnalysis(IResourceReader resourceReader, PageInfoParams pageParams)
            : base(resourceReader)
        {
            _pageParams = pageParams;
        }
        #endregion Constructor

        #region Overrides
        
        /// <summary>
        /// When overridden in a derived class performs a process immediately before the operation
        /// is started
        /// </summary>
        protected override void OnFetchInitialise()
        {
            // Creates the record before the processors are added, because PageInfoProcessor writes
            // head, body and title details into it while the page streams.
            _pageInfo = new PageInfo(URL, ResponseURL);

            AppLog.Output.WriteInformation("Checking '" + _pageInfo.PageUrl + "'.", "Page Update");

            //Create a processor to extract head and body and add events
            _infoProcessor = new PageInfoProcessor(_pageInfo);
            // Added before the content processors so the page details are filled in the same pass.
            AddProcessor(_infoProcessor);

            //Create a processor to extract content and add events
            ContentExtractInitialise();

            //Complete the initialisation of the process list
            base.OnFetchInitialise();
        }

        /// <summary>
        /// Reaching here means the fetch succeeded, so site and page are both marked Online.
        /// </summary>
        protected override void OnFetchComplete()
        {
            // Content must be finished before the record is handed to the exchange.
            AppLog.Output.WriteInformation("Checked '" + _pageInfo.PageUrl + "'.", "Page Update");

            // Extract or finalise the Content Document
            _pageInfo.ContentHTML = ContentExtractComplete();

            _pageInfo.SiteStatus = Linker.Storage.Contract.Constant.OnlineState.Online;
            _pageInfo.PageStatus = Linker.Storage.Contract.Constant.OnlineState.Online;

            _pageInfo.DateLastCheck = DateTime.Now;
            _pageInfo.ContentType = ContentType;
            // Duration is the fetch time measured by the reader and is stored as the page load
            // time.
            _pageInfo.PageLoadTime = Duration;

            // Update the Exchange the initial fetch is finished.

            _pageParams.ExchangeUpdate.StartUpdateLink(_pageInfo, _pageParams.Overwrite, null);

            // Cleared so the record and document can be collected once the exchange owns the data.
            _pageInfo = null;
            _htmlDocument = null;

            // Called last, after the exchange update, so the base class finishes the processor
            // list only after this class is done.
            base.OnFetchComplete();
        }
        #endregion Overrides

        #region Utility Methods

        /// <summary>
        /// Runs only when IncludeContent is set; otherwise no document is built and no extra
        /// processors are added.
        /// </summary>
        private void ContentExtractInitialise()
        {
            if (_pageParams.IncludeContent == false)
            {
                return;
            }

            _htmlDocument = new HTMLDocument();
            var builder = new HTMLDocumentBuilder(_htmlDocument);

            _contentAnalyser = new MetaContentAnalyser(builder);

            // The builder is added last, after the tag count and size processors.
            AddProcessor(new MetaContentTagCount());
            AddProcessor(new MetaContentSize());
            AddProcessor(builder);
        }

        /// <summary>
        /// Returns an empty string rather than null when no content was requested.
        /// </summary>
        private string ContentExtractComplete()
        {
            if (_htmlDocument == null)
            {
                return string.Empty;
            }

            var sbContent = new System.Text.StringBuilder();

            // The analyser is released before the document is walked so it no longer works on the
            // builder output.
            if (_contentAnalyser != null)
            {
                _contentAnalyser.Dispose();
                _contentAnalyser = null;
            }

            using (var writer = new StringWriter(sbContent))
            {
                var iterator = new HTMLNodeIterator(_htmlDocument);
                // Empty elements and comments are removed before formatting, so the stored HTML
                // holds only the extracted content.
                var analyser = new ExtractorContent(new FilterCleaner(new IHTMLProcessor[] { new HTMLFormatter(writer) }) { RemoveEmpty = true, RemoveComments = true });
                analyser.OnBegin(iterator);
                // The condition always returns true, so the iterator runs through the whole
                // document.
                iterator.PumpProcessor(analyser, () => true);
                analyser.OnEnd(iterator);
            }
            return sbContent.ToString();
        }

        #endregion Utility Methods
    }
}
