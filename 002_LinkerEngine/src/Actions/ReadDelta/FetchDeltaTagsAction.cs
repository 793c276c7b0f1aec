/*
 * Computes how the tag list changed since the state held in a DeltaMonitor. An empty or null
 * monitor means a full reload: every tag is fetched and the latest deletion is recorded into the
 * monitor. Otherwise tags changed since that state are fetched, along with either every current
 * tag ID (sync) or the deleted IDs. The result carries a DeltaRecord copy of the monitor for the
 * next request.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Data.Model;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.Engine.Actions.ReadDelta
{
    class FetchDeltaTagsParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public DeltaMonitor ChangeMonitor { get; set; }
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// After a reload both ID sets are null. After a partial fetch exactly one is set, TagsSync
    /// when SyncItems was true, otherwise TagsDelete.
    /// </summary>
    public class FetchDeltaTagsResult
    {
        public List<Tag> TagsUpdate { get; set; }
        public HashSet<Guid> TagsDelete { get; set; }
        public HashSet<Guid> TagsSync { get; set; }
        public DeltaRecord ChangeMonitor { get; set; }
        public DeltaChange Change { get; set; }
    }

    class FetchDeltaTagsAction : IAsynAction<FetchDeltaTagsParams, FetchDeltaTagsResult>
    {
        public void Initialise(Monitor<FetchDeltaTagsParams, FetchDeltaTagsResult> monitor)
        {
            monitor.SetMessageTemplate("Check Tags: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaTagsParams, FetchDeltaTagsResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                List<Tag> tagsUpdate = null;
                HashSet<Guid> tagsDelete = null;
                HashSet<Guid> tagsSync = null;
                DeltaChange changed;

                // Reload path: the deletion check is applied to the monitor before it is copied
                // into the DeltaRecord below.
                if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                {
                    tagsUpdate = linkerStorage.TagFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    monitor.Parameter.ChangeMonitor.CheckDeleted(linkerStorage.TagFetch.FetchLastDelete());
                    changed = DeltaChange.Reload;
                }
                else
                {
                    tagsUpdate = linkerStorage.TagFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();

                    // With SyncItems the caller gets every existing tag ID and can drop held tags
                    // not in it, in place of a delete list.
                    if (monitor.Parameter.SyncItems)
                    {
                        tagsSync = new HashSet<Guid>(linkerStorage.TagFetch.FetchAllIDs());
                    }
                    else
                    {
                        tagsDelete = new HashSet<Guid>(linkerStorage.TagFetch.FetchDeleted(monitor.Parameter.ChangeMonitor));
                    }

                    changed = DeltaChange.Partial;
                }

                // The DeltaRecord is built last, so it reflects any change the fetch calls made to
                // the monitor.
                monitor.Result = new FetchDeltaTagsResult()
                {
                    TagsUpdate = tagsUpdate,
                    TagsDelete = tagsDelete,
                    TagsSync = tagsSync,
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
