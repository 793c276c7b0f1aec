/*
 * Extracts links from each source path into one collection, then writes the whole collection to
 * link storage in one pass and reports how many were stored. Extraction follows the same path as
 * ImportExtractAction. The second phase opens storage from the exchange, enters a large-update
 * scope and calls ImportProcessor.UpdateDataStore with the target folder and the source-path
 * option.
 */
using Linker.Engine.Actions.Exchange.Import.Helper;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    // Exchange Processing
    internal class ImportExtractDirectAction : IAsynAction<ImportExtractDirectParams, ImportExtractDirectResult>
    {
        public void Initialise(Monitor<ImportExtractDirectParams, ImportExtractDirectResult> monitor)
        {
        }

        public void Execute(Monitor<ImportExtractDirectParams, ImportExtractDirectResult> monitor)
        {
            ISource iSource = null;
            LinkExCollection linkCollection = new LinkExCollection();
            var iLoop = 0;

            monitor.SetMessageTemplate($"Starting");
            linkCollection.ActionAdd = (LinkExCollection coll) => monitor.UpdateProgress(coll.Count);

            foreach (var sourcePath in monitor.Parameter.SourcePaths)
            {
                iSource = ImportHelper.CreateStack(sourcePath, monitor.Parameter, linkCollection);

                if (iSource != null)
                    iSource.Process(monitor);
            }

            // Detached before the storage phase, so the collection stops reporting progress
            // through the monitor.
            linkCollection.ActionAdd = null;

            using (IWebLynxStorage ling = monitor.Parameter.Exchange.LinkStorageOpen())
            {
                using (ling.EnterLargeLinkUpdate())
                {
                    // The monitor restarts for the storage phase with the "Importing" label and
                    // the number of collected links; an empty collection gives zero.
                    monitor.Initialise("Importing", linkCollection.Count);
                    // No tags are applied (null). The return value is the number reported in the
                    // result, so a return of 12 gives "12 links imported".
                    iLoop = Engine.Exchange.Import.ImportProcessor.UpdateDataStore(monitor, ling, linkCollection, monitor.Parameter.TargetPath, null, monitor.Parameter.UseSourcePath);
                    monitor.SetMessageTemplate("Processed");
                }
            }
            monitor.Result = new ImportExtractDirectResult { Message = $"{iLoop} links imported" };
            monitor.SetMessageTemplate("Complete");
        }

        public void Abandon()
        {
        }
    }
}
