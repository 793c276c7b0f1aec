/*
 * Computes how the folder list changed since the state held in a DeltaMonitor. An empty or null
 * monitor means a full reload: every folder is fetched and the latest deletion is recorded into
 * the monitor. Otherwise folders changed since the monitor's state are fetched, along with either
 * all current IDs (sync) or the deleted IDs. The result carries a DeltaRecord copy of the monitor
 * for the caller's next request.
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
    class FetchDeltaFoldersParams
    {
        public AsyncExchangeRead Exchange { get; set; }
        public DeltaMonitor ChangeMonitor { get; set; }
        public bool SyncItems { get; set; }
    }

    /// <summary>
    /// After a reload both ID sets are null. After a partial fetch exactly one is set, FoldersSync
    /// when SyncItems was true, otherwise FoldersDelete.
    /// </summary>
    public class FetchDeltaFoldersResult
    {
        public List<Folder> FoldersUpdate { get; set; }
        public HashSet<Guid> FoldersDelete { get; set; }
        public HashSet<Guid> FoldersSync { get; set; }
        public DeltaRecord ChangeMonitor { get; set; }
        public DeltaChange Change { get; set; }
    }

    class FetchDeltaFoldersAction : IAsynAction<FetchDeltaFoldersParams, FetchDeltaFoldersResult>
    {
        public void Initialise(Monitor<FetchDeltaFoldersParams, FetchDeltaFoldersResult> monitor)
        {
            monitor.SetMessageTemplate("Check Folders: <%Status%>");
        }

        public void Execute(Monitor<FetchDeltaFoldersParams, FetchDeltaFoldersResult> monitor)
        {
            using (var linkerStorage = monitor.Parameter.Exchange.LinkStorageOpen())
            using (linkerStorage.EnterLargeLinkUpdate())
            {
                List<Folder> foldersUpdate = null;
                HashSet<Guid> foldersDelete = null;
                HashSet<Guid> foldersSync = null;
                DeltaChange changed;

                // Reload path: the deletion check is applied to the monitor before the DeltaRecord
                // below is built from it.
                if (monitor.Parameter.ChangeMonitor.IsNullOrEmpty())
                {
                    foldersUpdate = linkerStorage.FolderFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();
                    monitor.Parameter.ChangeMonitor.CheckDeleted(linkerStorage.FolderFetch.FetchLastDelete());
                    changed = DeltaChange.Reload;
                }
                else
                {
                    foldersUpdate = linkerStorage.FolderFetch.FetchAll(monitor.Parameter.ChangeMonitor).ToList();

                    // With SyncItems the caller gets every existing ID, so it can drop any held
                    // folder not in the set instead of applying a delete list.
                    if (monitor.Parameter.SyncItems)
                    {
                        foldersSync = new HashSet<Guid>(linkerStorage.FolderFetch.FetchAllIDs());
                    }
                    else
                    {
                        foldersDelete = new HashSet<Guid>(linkerStorage.FolderFetch.FetchDeleted(monitor.Parameter.ChangeMonitor));
                    }

                    changed = DeltaChange.Partial;
                }

                // The DeltaRecord is built last, so it reflects any change the fetch calls made to
                // the monitor.
                monitor.Result = new FetchDeltaFoldersResult()
                {
                    FoldersUpdate = foldersUpdate,
                    FoldersDelete = foldersDelete,
                    FoldersSync = foldersSync,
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
