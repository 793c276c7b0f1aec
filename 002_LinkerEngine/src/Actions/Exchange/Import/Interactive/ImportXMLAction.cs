/*
 * Imports links described as XML text into a target folder. Unlike the text import, storage is
 * opened and the large-update scope is entered first. The XML is then parsed into an in-memory
 * collection inside that scope and written through ImportProcessor.UpdateDataStore.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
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
    /// Input for ImportXMLAction. The exchange supplies storage, SourceText holds the XML, and
    /// TargetPath is the destination folder.
    /// </summary>
    internal class ImportXMLParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string SourceText { get; set; }
        public string TargetPath { get; set; }
    }

    public class ImportXMLResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }
        public Constant.DisplayElements Elements => Constant.DisplayElements.Display;
    }

    internal class ImportXMLAction : IAsynAction<ImportXMLParams, ImportXMLResult>
    {
        private SourceTextString _sourceText;
        private BufferTarget _internalTarget;
        private ParserText _linkParse;

        public void Initialise(Monitor<ImportXMLParams, ImportXMLResult> monitor)
        {
        }

        public void Execute(Monitor<ImportXMLParams, ImportXMLResult> monitor)
        {
            var iLoop = 0;
            Linker.Engine.Exchange.Model.LinkExCollection linkCollection = new Linker.Engine.Exchange.Model.LinkExCollection();

            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    _internalTarget = new BufferTarget(linkCollection);
                    _linkParse = new ParserTextXML(_internalTarget);
                    _sourceText = new SourceTextString(_linkParse, monitor.Parameter.SourceText);

                    monitor.SetMessageTemplate($"Importing text");
                    if(_linkParse != null)
                    {
                        _sourceText.Process(monitor);
                        // The monitor is sized by how many links parsing produced. The same
                        // collection is then stored with no tags and false in the source-path
                        // position.
                        monitor.Initialise("Importing", linkCollection.Count);
                        iLoop = Linker.Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, ling, linkCollection, monitor.Parameter.TargetPath, null, false);
                    }

                    monitor.SetMessageTemplate("Done");
                }
            }
            // The result is built after storage closes, from the count that UpdateDataStore
            // returned.
            monitor.Result = new ImportXMLResult { Message = $"{iLoop} links imported" };
        }

        public void Abandon()
        {
        }
    }
}
