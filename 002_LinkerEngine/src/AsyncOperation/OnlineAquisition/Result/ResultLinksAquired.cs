/*
 * Collects the links of a fetched HTML page. A ResourceExtractorLink is registered as a page
 * processor; on completion its LinkCollection is published as Links and the extractor is dropped.
 */
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Result
{
    public class ResultLinksAquired : ResultProcessPageList
    {
        private readonly AquisitionParams _aquisitionParams;

        private ResourceExtractorLink _resourceExtractor;
        private LinkCollection _linkCollection;

        internal ResultLinksAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams)
            : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public LinkCollection Links
        {
            get { return _linkCollection; }
        }

        protected override void OnFetchInitialise()
        {            
            // The extractor filters with URLHelper.FilterSpecialLink and uses the requested URL,
            // not the response URL, as its base address. Links is cleared so that a re-initialised
            // result shows nothing until the new parse completes.
            _resourceExtractor = new ResourceExtractorLink(_aquisitionParams.MIMETypes, URLHelper.FilterSpecialLink){BaseAddress = URL};
            _linkCollection = null;
            AddProcessor(_resourceExtractor);
            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // Links stays null unless the fetch reaches both initialisation and completion.
            _linkCollection = _resourceExtractor.Links;
            _resourceExtractor = null;
        }
    }
}
