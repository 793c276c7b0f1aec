/*
 * Renders a fetched HTML page into a string for display. Initialisation chains a StringBuilder, a
 * StringWriter over it, an HTMLCompiler writing to that writer, and a PageDisplayProcessor feeding
 * the compiler, then registers the processor with the base page processing. Completion tears the
 * chain down, while the StringBuilder, exposed as TextBuffer, keeps the output.
 */
using System.IO;
using System.Text;
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEBEngine.Processor;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;

namespace Linker.Engine.AsyncOperation.OnlineAquisition.Result
{
    public class ResultDisplayPageAquired : ResultProcessPageList
    {
        private readonly AquisitionParams _aquisitionParams;

        private StringBuilder _sbFormatOuput;
        private StringWriter _writerFormatted;
        private PageDisplayProcessor _displayProcessor;
        private HTMLCompiler _formaterFormated;

        internal ResultDisplayPageAquired(IResourceReader resourceReader, AquisitionParams aquisitionParams)
            : base(resourceReader)
        {
            _aquisitionParams = aquisitionParams;
        }

        public StringBuilder TextBuffer
        {
            get { return _sbFormatOuput; }
        }

        protected override void OnFetchInitialise()
        {
            _sbFormatOuput = new StringBuilder();
            _writerFormatted = new StringWriter(_sbFormatOuput);
            _formaterFormated = new HTMLCompiler(_writerFormatted);
            _displayProcessor = new PageDisplayProcessor(false, _formaterFormated);
            // The processor is given the response URL, not the requested URL, as its base address.
            _displayProcessor.BaseAddress = ResponseURL;
            AddProcessor(_displayProcessor);
            base.OnFetchInitialise();
        }

        protected override void OnFetchComplete()
        {
            // Disposing a StringWriter leaves its StringBuilder's content intact, so TextBuffer
            // can still be read after completion. The null check skips disposal when the writer
            // was never created or was already released.
            if (_writerFormatted != null)
            {
                _writerFormatted.Dispose();
                _writerFormatted = null;
            }
            _displayProcessor = null;
            _formaterFormated = null;
            base.OnFetchComplete();
        }
    }
}
