/*
 * Stores a set of already-selected links in link storage, with no parsing step. It opens storage,
 * enters a large-update scope, sizes the monitor by the selection count, and passes the
 * destination folder and tags to ImportProcessor.UpdateDataStore.
 */
using Linker.Engine.Exchange.Import.Parser;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    // Exchange Processing
    internal class ImportUpdateAction : IAsynAction<ImportUpdateParams, ImportUpdateResult>
    {
        public void Initialise(Monitor<ImportUpdateParams, ImportUpdateResult> monitor)
        {
        }

        public void Execute(Monitor<ImportUpdateParams, ImportUpdateResult> monitor)
        {
            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    int iLoop;
                    monitor.Initialise("Importing", monitor.Parameter.LinksSelected.Count);
                    // Unlike the extract and interactive actions, this passes tags and true in the
                    // last position, the slot the direct extract fills from its UseSourcePath
                    // option.
                    iLoop = Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, ling, monitor.Parameter.LinksSelected, monitor.Parameter.DestFolder, monitor.Parameter.DestTags, true);
                    monitor.SetMessageTemplate("Processed");
                    // The result is set while storage is still open, and no closing "Complete"
                    // message follows.
                    monitor.Result = new ImportUpdateResult { Message = $"{iLoop} links imported" };
                }
            }
        }

        public void Abandon()
        {
        }
    }
}
