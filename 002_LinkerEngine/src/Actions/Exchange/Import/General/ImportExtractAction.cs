/*
 * Collects links from every path in the parameters into one in-memory collection and returns that
 * collection as the result, without touching link storage. For each path, ImportHelper builds a
 * source whose buffer target writes into the shared collection. A path for which no source can be
 * built is skipped.
 */
using Linker.Engine.Actions.Exchange.Import.Helper;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    // Exchange Processing
    internal class ImportExtractAction : IAsynAction<ImportExtractParams, ImportExtractResult>
    {
        public void Initialise(Monitor<ImportExtractParams, ImportExtractResult> monitor)
        {
        }

        public void Execute(Monitor<ImportExtractParams, ImportExtractResult> monitor)
        {
            LinkExCollection linkCollection = new LinkExCollection();
            ISource iSource;

            monitor.SetMessageTemplate($"Starting");
            // Each time the collection reports an addition, the callback receives the collection
            // itself, so progress shows its current size.
            linkCollection.ActionAdd = (LinkExCollection coll) => monitor.UpdateProgress(coll.Count);

            foreach (var sourcePath in monitor.Parameter.SourcePaths)
            {
                iSource = ImportHelper.CreateStack(sourcePath, monitor.Parameter, linkCollection);

                if (iSource != null)
                    iSource.Process(monitor);
            }
            // Detaches the progress callback so the returned collection no longer reports through
            // this monitor.
            linkCollection.ActionAdd = null;

            monitor.Result = new ImportExtractResult { Links = linkCollection };
            monitor.SetMessageTemplate("Complete");
        }

        public void Abandon()
        {
        }
    }
}
