/*
 * Runs one folder-page synchronisation step per call of Execute, moving data between local storage
 * and the remote service. Up to 500 locally pending rows are pushed first. Only when none are
 * pending does it pull up to 500 server changes after the manager's read version for this entity,
 * store them and advance that version. When a pull returns fewer than 500 rows, local and server
 * version statistics are compared, and a mismatch rewinds the read version and marks local rows
 * outside the server range. Storage and client exist for one run only, and failures are reported
 * to the manager rather than thrown.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Model.Sync.Active.FolderPage;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active
{
    internal class SyncFolderPageTask : BaseSyncTask
    {
        internal SyncFolderPageTask() { }

        protected internal override SyncEntity Entity { get { return SyncEntity.FolderPage; } }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            // The cast gives null for any other manager type; when CheckManagerState returns false
            // the run ends before storage or the client is opened.
            ILinkSyncManagerInt manager = tmManager as ILinkSyncManagerInt;
            if (!CheckManagerState(manager))
                return;
            try
            {
                using (IWebLynxSync storage = manager.LinkStorageOpen())
                {
                    FolderPageSync changes;
                    bool sendLast = false;

                    this.OpenClient(manager.RemoteUrl, manager.IdentityToken);

                    var localMax = storage.FolderPageStorage.SyncMaxServerVersion();
                    // Passes the local maximum server version, or 0 when storage reports none, as
                    // the starting read version for this entity.
                    manager.ReadVersions.SetIfMissing(this.Entity, localMax.MaxServerVersion ?? 0);

                    changes = new FolderPageSync()
                    {
                        VersionTotal = VersionMapperActive.ToDomain(localMax),
                        VersionBlock = null,
                        Changes = storage.FolderPageStorage.SyncPushFetch(500)
                            .Select(folder =>
                            {
                                // Deleted rows go up as Delete changes and all others as Update; a
                                // row with no server version is sent with 0.
                                var mappedFolder = new FolderPageReference()
                                {
                                    FolderID = folder.FolderID,
                                    PageID = folder.PageID,
                                    Change = (folder.Deleted) ? Online.Constants.SyncChange.Delete : Online.Constants.SyncChange.Update,
                                    ServerVersion = folder.ServerVersion ?? 0
                                };

                                return mappedFolder;
                            })
                            .ToList()
                    };

                    // Pending local rows take priority: a run that pushes does not pull, so
                    // pulling waits until nothing is left to send.
                    if (changes.Changes.Count > 0)
                    {
                        // If the upload fails, Wait throws an AggregateException before
                        // SyncPushComplete is reached, so the same rows stay pending and are
                        // fetched again on the next run.
                        this.WebLynxClient.SynchronisationActive.FolderPagesSyncDelta(manager.BucketID.Value, changes).Wait();
                        storage.FolderPageStorage.SyncPushComplete(changes.Changes.Select(
                            change => new Linker.Storage.Contract.Model.Sync.FolderPageSync()
                            {
                                FolderID = change.FolderID,
                                PageID = change.PageID,
                                Deleted = (change.Change == Online.Constants.SyncChange.Delete),
                                ServerVersion = change.ServerVersion
                            }));

                        manager.SyncTaskFinished(this, false, false);
                        AppLog.Output.WriteInformation(string.Format("{0} - Push {1}", this.GetType().Name, changes.Changes.Count));
                    }
                    else
                    {
                        // The fetched response replaces the push payload, so from here on
                        // VersionTotal holds the server's statistics.
                        changes = this.WebLynxClient.SynchronisationActive.FolderPagesFetchChanged(manager.BucketID.Value, manager.ReadVersions[Entity], 500).Result;

                        if (changes.Changes.Count > 0)
                        {
                            manager.ReadVersions[Entity] = changes.VersionBlock.MaxVersion;
                            storage.FolderPageStorage.SyncPullUpdate(changes.Changes.Select(
                                change => new Linker.Storage.Contract.Model.Sync.FolderPageSync()
                                {
                                    FolderID = change.FolderID,
                                    PageID = change.PageID,
                                    Deleted = (change.Change == Online.Constants.SyncChange.Delete),
                                    ServerVersion = change.ServerVersion
                                })
                            );

                            // A full block may have more behind it: 500 rows give false, 137 give
                            // true.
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
                            // Local statistics are read again because the pull above changed the
                            // stored rows.
                            localMax = storage.FolderPageStorage.SyncMaxServerVersion();
                            
                            if (!VersionMapperActive.Equals(localMax, changes.VersionTotal))
                            {
                                // Restarts reading just below the lower of the two minimum
                                // versions so the whole range is fetched again. Example: local min
                                // 40 and server min 25 give 24. If either min is 0 reading
                                // restarts at 0.
                                manager.ReadVersions[Entity] = VersionMapperActive.RereadVersion(localMax, changes.VersionTotal);
                                // Passes the server's min and max, with 0 for both when
                                // VersionTotal is null.
                                storage.FolderPageStorage.MarkOutsideServerVersion(changes.VersionTotal?.MinVersion ?? 0, changes.VersionTotal?.MaxVersion ?? 0);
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
                // Runs after success or failure, so the client is closed even when OpenClient or a
                // web call threw.
                this.CloseClient();
            }
        }
    }
}
