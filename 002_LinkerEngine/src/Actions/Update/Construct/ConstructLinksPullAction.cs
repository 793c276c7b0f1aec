/*
 * Copies or moves chosen links from the landing zone into the main link storage. Execute opens
 * both stores and holds a large update on the main store for the whole run. The chosen links are
 * exported from the landing zone to the destination path with their tags and notes. Only when Move
 * is set and the run was not stopped are the source links then deleted from the landing zone. The
 * message reports how many links the target received.
 */
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Export.Common;
using Linker.Engine.Exchange.Export.Source;
using Linker.Engine.Exchange.Export.Target;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Actions.Update.Construct
{
    class ConstructLinksPullParams
    {
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// The specific landing-zone links to transfer.
        /// </summary>
        public List<LinkURL> LinksMove { get; set; }
        /// <summary>
        /// Path in the main storage where the links are placed.
        /// </summary>
        public string PathDest { get; set; }
        public bool Move { get; set; }
    }

    public class ConstructLinksPullResult : Interfaces.IRefreshResult, Interfaces.IMessageResult, Interfaces.IRefreshResultCount
    {
        public string Message { get; set; }

        public Constant.DisplayElements Elements => Constant.DisplayElements.Tags | Constant.DisplayElements.LinkList | Constant.DisplayElements.ConstructLinks;
    }

    class ConstructLinksPullAction : IAsynAction<ConstructLinksPullParams, ConstructLinksPullResult>
    {
        public void Initialise(Monitor<ConstructLinksPullParams, ConstructLinksPullResult> monitor)
        {
            monitor.SetMessageTemplate("Links Move: <%Status%>");
        }

        public void Execute(Monitor<ConstructLinksPullParams, ConstructLinksPullResult> monitor)
        {
            using (IWebLynxStorage linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (IWebLynxStorage landingStorage = monitor.Parameter.Exchange.LandingZoneStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                // Reads only the listed links, through an update-construct view of the landing
                // zone.
                InternalSource source = new InternalSourceList(landingStorage, landingStorage.CreateLinkViewUpdateConstruct(), monitor.Parameter.LinksMove);

                // Gives the target access to landing-zone data, so tags and notes can be copied
                // with each link.
                ExtractSource extractSource = new ExtractSource(landingStorage);

                InternalTargetDirect targetLinker = new InternalTargetDirect(linkerStorage, monitor.Parameter.PathDest, extractSource);
                targetLinker.IncludeTags = true;
                targetLinker.IncludeNotes = true;

                // Must finish before any delete, so links are removed only after they are copied.
                source.Export(monitor, targetLinker);
                // A stopped run skips the delete, so the landing-zone links remain after a partial
                // copy.
                if (monitor.Running && monitor.Parameter.Move)
                {
                    // Lock linker storage for however long it takes to perform the delete.
                    using (landingStorage.EnterLargeLinkUpdate())
                    {
                        source.DeleteSource();
                    }
                }

                monitor.Result = new ConstructLinksPullResult()
                {
                    Message = $"{targetLinker.LinkCount} links {(monitor.Parameter.Move ? "moved" : "added")} from L.Z."
                };
            }
        }

        public void Abandon()
        {
        }
    }

}
