/*
 * Copies or moves chosen links from a location in the main storage into the landing zone, the
 * reverse of the pull action. The landing zone is held in a large update for the whole run. The
 * listed links are read through an update view of the location at PathSource and exported with
 * tags and notes. If Move is set and the run is still going, the source links are deleted inside a
 * large update on the main store. The message reports the count the landing zone received.
 */
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Construct
{
    class ConstructLinksPushParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        public string PathSource { get; set; }
        public List<LinkURL> LinksMove { get; set; }
        public bool Move { get; set; }
    }

    public class ConstructLinksPushResult : Interfaces.IRefreshResult, Interfaces.IMessageResult
    {
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.LinkList | Constant.DisplayElements.ConstructTags | Constant.DisplayElements.ConstructLinks;
    }

    class ConstructLinksPushAction : IAsynAction<ConstructLinksPushParams, ConstructLinksPushResult>
    {
        public void Initialise(Monitor<ConstructLinksPushParams, ConstructLinksPushResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<ConstructLinksPushParams, ConstructLinksPushResult> monitor)
        {
            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (IWebLynxStorage landingStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (landingStorage.EnterLargeLinkUpdate())
            {
                // Resolves PathSource in the main storage; the update storage it creates is what
                // the listed links are read and deleted through.
                var location = new Location(linkerStorage, monitor.Parameter.PathSource, false);
                InternalSource source = new InternalSourceList(linkerStorage, location.CreateUpdateStorage(), monitor.Parameter.LinksMove);

                // Gives the target access to the main storage, so tags and notes can be copied
                // with each link.
                ExtractSource extractSource = new ExtractSource(linkerStorage);

                // No destination path is given, unlike the pull action's target.
                InternalTargetDirect targetLZ = new InternalTargetDirect(landingStorage, extractSource);
                targetLZ.IncludeTags = true;
                targetLZ.IncludeNotes = true;

                // Export runs before any delete, so links are removed only once they have been
                // copied.
                source.Export(monitor, targetLZ);
                if (monitor.Running && monitor.Parameter.Move)
                {
                    // Lock linker storage for however long it takes to perform the delete.
                    using (linkerStorage.EnterLargeLinkUpdate())
                    {
                        source.DeleteSource();
                    }
                }

                // Reports the target's count, for example 5 links with Move set gives "5 links
                // moved to L.Z.".
                monitor.Result = new ConstructLinksPushResult()
                {
                    Message = $"{targetLZ.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} to L.Z."
                };
            }
        }

        public void Abandon()
        {
        }
    }

}
