/*
 * Runs one tag-page synchronisation step each time Execute is called. Pending local tag-page
 * pairs, at most 500, are sent to the server first and then marked as pushed. A run with nothing
 * pending instead pulls up to 500 server changes after the manager's read version for this entity,
 * applies them locally and moves the read version forward. After the final page, local and server
 * version statistics are compared; if they differ, the read version is rewound and local rows
 * outside the server range are marked. Errors are handed to the manager, and the client is closed
 * on every path.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Model.Sync.Active.TagPage;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active
{
    internal class SyncTagPageTask : BaseSyncTask
    {
        internal SyncTagPageTask() { }

        protected internal override SyncEntity Entity { get { return SyncEntity.TagPage; } }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            ILinkSyncManagerInt manager = tmManager as ILinkSyncManagerInt;
            // Returns without opening storage or the client when CheckManagerState rejects the
            // manager, which is null if it is not an ILinkSyncManagerInt.
            if (!CheckManagerState(manager))
                return;
            try
            {
                using (IWebLynxSync storage = manager.LinkStorageOpen())
                {
                    TagPageSync changes;
                    bool sendLast = false;

                    this.OpenClient(manager.RemoteUrl, manager.IdentityToken);

                    var localMax = storage.TagPageStorage.SyncMaxServerVersion();
                    // Starting read version for this entity: the local maximum server version, or
                    // 0 when storage reports none.
                    manager.ReadVersions.SetIfMissing(this.Entity, localMax.MaxServerVersion ?? 0);

                    // Push payload carrying local version statistics, no block, and at most 500
                    // pending rows.
                    changes = new TagPageSync()
                    {
                        VersionTotal = VersionMapperActive.ToDomain(localMax),
                        VersionBlock = null,
                        Changes = storage.TagPageStorage.SyncPushFetch(500)
                            .Select(tag =>
                            {
                                // Delete for deleted rows, Update otherwise; a missing server
                                // version is sent as 0.
                                var mappedTagPage = new TagPageReference()
                                {
                                    TagID = tag.TagID,
                                    PageID = tag.PageID,
                                    Change = (tag.Deleted) ? Online.Constants.SyncChange.Delete : Online.Constants.SyncChange.Update,
                                    ServerVersion = tag.ServerVersion ?? 0
                                };

                                return mappedTagPage;
                            })
                            .ToList()
                    };

                    if (changes.Changes.Count > 0)
                    {
                        this.WebLynxClient.SynchronisationActive.TagPagesSyncDelta(manager.BucketID.Value, changes).Wait();
                        // Marks the pushed pairs as sent, rebuilt from the references with the
                        // same tag, page, deleted flag and version; not reached if the upload
                        // threw.
                        storage.TagPageStorage.SyncPushComplete(changes.Changes.Select(
                            change => new Linker.Storage.Contract.Model.Sync.TagPageSync()
                            {
                                TagID = change.TagID,
                                PageID = change.PageID,
                                Deleted = (change.Change == Online.Constants.SyncChange.Delete),
                                ServerVersion = change.ServerVersion
                            }));

                        manager.SyncTaskFinished(this, false, false);
                        AppLog.Output.WriteInformation(string.Format("{0} - Push {1}", this.GetType().Name, changes.Changes.Count));
                    }
                    else
                    {
                        // Result blocks until the server returns up to 500 changes after the read
                        // version; this response is also the source of the VersionTotal used
                        // further down.
                        changes = this.WebLynxClient.SynchronisationActive.TagPagesFetchChanged(manager.BucketID.Value, manager.ReadVersions[Entity], 500).Result;

                        if (changes.Changes.Count > 0)
                        {
                            manager.ReadVersions[Entity] = changes.VersionBlock.MaxVersion;
                            storage.TagPageStorage.SyncPullUpdate(changes.Changes.Select(
                                change => new Linker.Storage.Contract.Model.Sync.TagPageSync()
                                {
                                    TagID = change.TagID,
                                    PageID = change.PageID,
                                    Deleted = (change.Change == Online.Constants.SyncChange.Delete),
                                    ServerVersion = change.ServerVersion
                                })
                            );

                            // Example: a page of 500 leaves sendLast false; 212 sets it true.
                            sendLast = changes.Changes.Count < 500;
                            AppLog.Output.WriteInformation(string.Format("{0} - Pull {1}", this.GetType().Name, changes.Changes.Count));
                        }
                        else
                        {
                            sendLast = true;
                        }

                        manager.SyncTaskFinished(this, true, sendLast);

                        if (sendLast == true)
                        {
                            // Fresh local statistics, since the rows just pulled have changed
                            // them.
                            localMax = storage.TagPageStorage.SyncMaxServerVersion();
                            
                            if (!VersionMapperActive.Equals(localMax, changes.VersionTotal))
                            {
                                // Rewinds to one below the lower of the local and server minimum
                                // versions, for example 40 and 25 give 24, so that range is
                                // fetched again; a zero min gives 0.
                                manager.ReadVersions[Entity] = VersionMapperActive.RereadVersion(localMax, changes.VersionTotal);
                                // Bounds come from the server's VersionTotal, each 0 when it is
                                // null.
                                storage.TagPageStorage.MarkOutsideServerVersion(changes.VersionTotal?.MinVersion ?? 0, changes.VersionTotal?.MaxVersion ?? 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                manager.SyncTaskReportError(this, ex);
            }
            finally
            {
                // Always runs, closing the client on success, on error, or when OpenClient itself
                // failed.
                this.CloseClient();
            }
        }
    }
}
