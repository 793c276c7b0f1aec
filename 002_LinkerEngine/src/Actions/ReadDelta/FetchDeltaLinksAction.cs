/*
 * Computes how the links of the current selection changed since the state held in a DeltaMonitor,
 * with an optional filter. A fetcher is chosen by selection type and given the filter. A null or
 * empty monitor yields a full reload; otherwise changed links are fetched plus either all current
 * IDs or deleted IDs. For fetchers that include folders, each returned link's folder names are
 * then replaced by full paths before the result is built.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace Linker.Engine.Actions.ReadDelta
{
    /// <summary>
    /// Filter may be null, which means unfiltered.
    /// </summary>
    class FetchDeltaLinksParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public Model.SourceSelection Selection { get; set; }
        public Model.SourceFilter Filter { get; set; }
        public DeltaMonitor ChangeMonitor { get; set; }
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// LinkSync is set when SyncItems is true, and also when the store cannot say which links were
    /// deleted. In that case LinksDelete stays null.
    /// </summary>
    public class FetchDeltaLinksResult
    {
        public List<LinkView> LinksUpdate { get; set; }
        public HashSet<long> LinksDelete { get; set; }
        public HashSet<long> LinkSync { get; set; }
        public DeltaRecord ChangeMonitor { get; set; }
        public DeltaChange Change { get; set; }
    }

    class FetchDeltaLinksAction : IAsynAction<FetchDeltaLinksParams, FetchDeltaLinksResult>
    {
        public void Initialise(Monitor<FetchDeltaLinksParams, FetchDeltaLinksResult> monitor)
        {
            monitor.SetMessageTemplate("Check Links: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaLinksParams, FetchDeltaLinksResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                ILinkViewFetch linkViewFetch = null;
                List<LinkView> linksUpdate = null;
                HashSet<long> linksDelete = null;
                HashSet<long> linkSync = null;
                DeltaChange changed;

                ListFilterQP listQP = null;

                // Tag objects are reduced to their IDs for the query; a null Filter leaves listQP
                // null.
                if (monitor.Parameter.Filter != null)
                {
                    listQP = new ListFilterQP()
                    {
                        Search = monitor.Parameter.Filter.Search,
                        OnlineState = monitor.Parameter.Filter.OnlineState,
                        RatingMin = monitor.Parameter.Filter.RatingMin,
                        RatingMax = monitor.Parameter.Filter.RatingMax,

                        InlcudeTags = (from Tag tag in monitor.Parameter.Filter.InlcudeTags
                                       select tag.ID).ToArray(),
                        ExcludeTags = (from Tag tag in monitor.Parameter.Filter.ExcludeTags
                                       select tag.ID).ToArray()
                    };
                }

                // Same fetcher choice as the browse action, but with the filter query passed in.
                switch (monitor.Parameter.Selection.SourceType)
                {
                    case Navigation.ViewType.Folder:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchFolder(monitor.Parameter.Selection.Folder, listQP);
                        break;

                    case Navigation.ViewType.Tags:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchTags(monitor.Parameter.Selection.Tags, listQP);
                        break;

                    case Navigation.ViewType.Construct:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchConstruct(listQP);
                        break;

                    default:
                        linkViewFetch = linkerStorage.CreateLinkViewFetchOpen(monitor.Parameter.Selection.OpenType.GetValueOrDefault(), listQP);
                        break;
                }

                // Reload path: the deletion check updates the monitor before it is copied into the
                // result's DeltaRecord.
                if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                {
                    linksUpdate = linkViewFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    monitor.Parameter.ChangeMonitor.CheckDeleted(linkViewFetch.FetchLastDelete());
                    changed = DeltaChange.Reload;
                }
                else
                {
                    linksUpdate = linkViewFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();

                    if (monitor.Parameter.SyncItems)
                    {
                        linkSync = new HashSet<long>(linkViewFetch.FetchAllIDs());
                    }
                    else
                    {
                        // A null result from FetchDeleted means deletions cannot be listed. The
                        // code then falls back to the full ID set, so the caller gets a sync-style
                        // answer even though SyncItems was false.
                        var links = linkViewFetch.FetchDeleted(monitor.Parameter.ChangeMonitor);

                        if (links == null)
                        {
                            linkSync = new HashSet<long>(linkViewFetch.FetchAllIDs());
                        }
                        else
                        {
                            linksDelete = new HashSet<long>(links);
                        }
                    }

                    changed = DeltaChange.Partial;
                }

                // The null-conditional Count makes the check false for a null list; the path work
                // runs only when links came back.
                if (linkViewFetch.IncludeFolders && linksUpdate?.Count > 0)
                {
                    // One ContextFolder is created per call and reused for every lookup below.
                    var workLink = new ContextFolder(linkerStorage);

                    foreach (LinkView link in linksUpdate)
                    {
                        foreach (LinkViewFolder folder in link.Folders)
                        {
                            // The Home folder keeps its name; every other folder name is
                            // overwritten in place with its path, mutating the LinkView objects
                            // returned to the caller.
                            if (folder.ID != KnownFolder.Home)
                            {
                                folder.Name = workLink.GetFolderPath(folder.ID);
                            }
                        }
                    }
                }

                // The DeltaRecord is built after all fetches, so it reflects any change they made
                // to the monitor.
                monitor.Result = new FetchDeltaLinksResult()
                {
                    LinksUpdate = linksUpdate,
                    LinksDelete = linksDelete,
                    LinkSync = linkSync,
                    ChangeMonitor = new DeltaRecord(monitor.Parameter.ChangeMonitor),
                    Change = changed
                };
            }
        }

        public void Abandon()
        {
        }
    }
}
