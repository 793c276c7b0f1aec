/*
 * Imports links from supplied text into a target folder. The text disposition selects a parser,
 * and a SourceTextString runs it over the text into an in-memory collection. Only after that is
 * storage opened and the collection written through ImportProcessor.UpdateDataStore, so no storage
 * scope is held while the text is parsed.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Constant;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Parser;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Interfaces;
using Linker.Engine.Shared;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Exchange.Import.Interactive
{
    /// <summary>
    /// Input for ImportTextAction. The exchange supplies storage, AnchorLocation is passed only to
    /// the HTML parser, Disposition chooses the parser, and TargetPath is the destination folder.
    /// </summary>
    internal class ImportTextParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string AnchorLocation { get; set; }
        public string SourceText { get; set; }
        public TextDisposition Disposition { get; set; }
        public string TargetPath { get; set; }
    }

    public class ImportTextResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        public Constant.DisplayElements Elements => Constant.DisplayElements.Display;
    }

    internal class ImportTextAction : IAsynAction<ImportTextParams, ImportTextResult>
    {
        /// <summary>
        /// These fields are replaced on every Execute and hold state for a single run.
        /// </summary>
        private SourceTextString _sourceText;
        private BufferTarget _internalTarget;
        private IParserText _linkParse;

        public void Initialise(Monitor<ImportTextParams, ImportTextResult> monitor)
        {
        }

        public void Execute(Monitor<ImportTextParams, ImportTextResult> monitor)
        {
            var iLoop = 0;
            Linker.Engine.Exchange.Model.LinkExCollection linkCollection = new Linker.Engine.Exchange.Model.LinkExCollection();
            _internalTarget = new BufferTarget(linkCollection);

            // Text and TextLine both use the plain string parser and differ only in the flag
            // passed. HTML and any unlisted value fall back to the HTML parser.
            switch (monitor.Parameter.Disposition)
            {
                case TextDisposition.Text:
                    _linkParse = new ParserTextString(_internalTarget, false);
                    break;
                case TextDisposition.TextLine:
                    _linkParse = new ParserTextString(_internalTarget, true);
                    break;
                case TextDisposition.HTML:
                default:
                    _linkParse = new ParserTextHTML(monitor.Parameter.AnchorLocation, _internalTarget);
                    break;
            }

            _sourceText = new SourceTextString(_linkParse, monitor.Parameter.SourceText);

            monitor.SetMessageTemplate($"Importing text");
            _sourceText.Process(monitor);

            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    monitor.Initialise("Importing", linkCollection.Count);
                    // No tags (null) and false in the source-path position, so links are stored
                    // under TargetPath. The returned count becomes the result message.
                    iLoop = Linker.Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, ling, linkCollection, monitor.Parameter.TargetPath, null, false);
                    monitor.SetMessageTemplate("Done");
                }
            }
            monitor.Result = new ImportTextResult { Message = $"{iLoop} links imported" };
        }

        public void Abandon()
        {
        }
    }
}
