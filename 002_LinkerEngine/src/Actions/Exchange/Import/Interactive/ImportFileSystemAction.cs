/*
 * Imports links parsed from a file or directory into storage. The work runs in two phases. First,
 * source text is fed through ParserTextFileBroker into a BufferTarget that fills linkCollection,
 * with storage still closed. Then storage is opened and the collection is written under DestFolder
 * with DestTags. The three fields hold that parse chain for the run.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Common;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Import;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Interfaces;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data.Model;
using Linker.Engine.Exchange.Import.Parser;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Storage.Contract.Interface.Storage;
using System.IO;

namespace Linker.Engine.Actions.Exchange.Import.Interactive
{
    /// <summary>
    /// Source is a directory or file path; DestFolder and DestTags are passed unchanged to the
    /// store update.
    /// </summary>
    class ImportFileSystemParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string Source { get; set; }
        public string DestFolder { get; set; }
        public string DestTags { get; set; }
    }

    public class ImportFileSystemResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        public string Message { get; set; }

        public DisplayElements Elements
        {
            get
            {
                return DisplayElements.Display;
            }
        }
    }

    internal class ImportFileSystemAction : IAsynAction<ImportFileSystemParams, ImportFileSystemResult>
    {
        private SourceText _sourceText;
        private BufferTarget _internalTarget;
        private ParserTextFileBroker _linkParse;

        public void Initialise(Monitor<ImportFileSystemParams, ImportFileSystemResult> monitor)
        {
        }

        public void Execute(Monitor<ImportFileSystemParams, ImportFileSystemResult> monitor)
        {
            var iLoop = 0;
            // Filled only by the parser via _internalTarget, then read by the store update.
            Linker.Engine.Exchange.Model.LinkExCollection linkCollection = new Linker.Engine.Exchange.Model.LinkExCollection();
            _internalTarget = new BufferTarget(linkCollection);
            _linkParse = new ParserTextFileBroker(_internalTarget);

            if (Directory.Exists(monitor.Parameter.Source))
                _sourceText = new SourceTextDirectory(_linkParse, monitor.Parameter.Source, true);
            if (System.IO.File.Exists(monitor.Parameter.Source))
            {
                _sourceText = new SourceTextFile(_linkParse, monitor.Parameter.Source);
            }

            monitor.SetMessageTemplate($"Importing '{monitor.Parameter.Source}'");
            // Parsing runs here, before storage is opened, so only the write phase holds the large
            // update.
            _sourceText.Process(monitor);

            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    // Progress total is the number of links parsed.
                    monitor.Initialise("Importing", linkCollection.Count);
                    // The last argument is false, where the direct import passes its UseSourcePath
                    // flag. The returned count goes into the message.
                    iLoop = Linker.Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, ling, linkCollection, monitor.Parameter.DestFolder, monitor.Parameter.DestTags,false);
                    monitor.SetMessageTemplate("Done");
                }
            }
            monitor.Result = new ImportFileSystemResult { Message = $"{iLoop} links imported" };
        }

        public void Abandon()
        {
        }
    }
}
