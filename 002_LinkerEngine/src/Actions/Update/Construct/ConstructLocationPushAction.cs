/*
 * Copies or moves everything at a location in the main storage into the landing zone. The source
 * comes from resolving PathSource; when that is a folder it is set to recurse, so links in
 * subfolders are included too. The export copies tags and notes into the landing zone, which is
 * held in a large update throughout. When Move is set and the run was not stopped, the source
 * links are deleted inside a large update on the main store. The result asks for the folder, tag
 * and construct views to refresh and reports the count moved or added.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Construct
{
    class ConstructLocationPushParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string PathSource { get; set; }
        public bool Move { get; set; }
    }

    public class ConstructLocationPushResult : Interfaces.IRefreshResult, Interfaces.IMessageResult
    {
        public string Message { get; set; }

        /// <summary>
        /// Folders and tags are refreshed too, since a move can empty the source folder.
        /// </summary>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Folders | Constant.DisplayElements.Tags | Constant.DisplayElements.ConstructTags | Constant.DisplayElements.ConstructLinks;
    }

    class ConstructLocationPushAction : IAsynAction<ConstructLocationPushParams, ConstructLocationPushResult>
    {
        public void Initialise(Monitor<ConstructLocationPushParams, ConstructLocationPushResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<ConstructLocationPushParams, ConstructLocationPushResult> monitor)
        {
            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (IWebLynxStorage landingStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (landingStorage.EnterLargeLinkUpdate())
            {
                // Unlike the link push, the source is a whole location, not a list of chosen
                // links.
                InternalSource source = CreateSource(linkerStorage, monitor.Parameter);
                ExtractSource extractSource = new ExtractSource(linkerStorage);

                InternalTargetDirect targetLZ = new InternalTargetDirect(landingStorage, extractSource);
                targetLZ.IncludeTags = true;
                targetLZ.IncludeNotes = true;

                source.Export(monitor, targetLZ);
                // A stopped run leaves the source in place, so a partly copied folder is never
                // deleted.
                if (monitor.Running && monitor.Parameter.Move)
                {
                    // Lock linker storage for however long it takes to perform the delete.
                    using (linkerStorage.EnterLargeLinkUpdate())
                    {
                        source.DeleteSource();
                    }
                }

                monitor.Result = new ConstructLocationPushResult()
                {
                    Message = $"{targetLZ.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} to L.Z."
                };
            }
        }

        public void Abandon()
        {
        }

        /// <summary>
        /// Picks the source type from the path; only a folder source gets recursion, and other
        /// source types are returned unchanged.
        /// </summary>
        private InternalSource CreateSource(IWebLynxStorage linkerStorage, ConstructLocationPushParams exportParams)
        {
            InternalSource source = Engine.Exchange.ExchangeProcessor.ResolveDataSource(linkerStorage, exportParams.PathSource);
            if (source is InternalSourceFolder sourceFolder)
            {
                // Without this, links in subfolders would be neither copied nor, on a move,
                // deleted.
                sourceFolder.Recurse = true;
            }

            return source;
        }
    }
}
