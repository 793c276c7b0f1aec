/*
 * Runs one link synchronisation step per call of Execute. Up to 500 locally pending links are
 * mapped with LinkSyncMapperActive and pushed. Only when none are pending does it fetch up to 500
 * server changes after the manager's read version for this entity, store them and advance that
 * version. A short or empty page triggers a comparison of local and server version statistics, and
 * a mismatch rewinds the read version and marks out-of-range local links. Errors go to the
 * manager, and the web client is closed in every case.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Model.Sync.Active.Link;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active
{
    internal class SyncLinkTask : BaseSyncTask
    {
        internal SyncLinkTask() { }

        /// <summary>
        /// Key used for this task's entry in the manager's ReadVersions.
        /// </summary>
        protected internal override SyncEntity Entity { get { return SyncEntity.Link; } }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            ILinkSyncManagerInt manager = tmManager as ILinkSyncManagerInt;
            if (!CheckManagerState(manager))
                return;
            try
            {
                using (IWebLynxSync storage = manager.LinkStorageOpen())
                {
                    LinkSync changes;
                    bool sendLast = false;

                    this.OpenClient(manager.RemoteUrl, manager.IdentityToken);

                    var localMax = storage.LinkStorage.SyncMaxServerVersion();

                    manager.ReadVersions.SetIfMissing(this.Entity, localMax.MaxServerVersion ?? 0);

                    /*Section for pushing any changes to the server*/
                    changes = new LinkSync()
                    {
                        VersionTotal = VersionMapperActive.ToDomain(localMax),
                        VersionBlock = null,
                        Changes = storage.LinkStorage.SyncPushFetch(500)
                            .Select(LinkSyncMapperActive.ToLinkData)
                            .ToList()
                    };

                    // A push run ends after reporting; pulling is left for a later run that finds
                    // no pending links.
                    if (changes.Changes.Count > 0)
                    {
                        this.WebLynxClient.SynchronisationActive.LinksSyncDelta(manager.BucketID.Value, changes).Wait();
                        // Reached only when LinksSyncDelta completed without throwing, so a failed
                        // upload leaves the links pending.
                        storage.LinkStorage.SyncPushComplete(changes.Changes.Select(LinkSyncMapperActive.ToLinkKeySync));

                        manager.SyncTaskFinished(this, false, false);
                        AppLog.Output.WriteInformation(string.Format("{0} - Push {1}", this.GetType().Name, changes.Changes.Count));
                    }
                    else
                    {
                        changes = this.WebLynxClient.SynchronisationActive.LinksFetchChanged(manager.BucketID.Value, manager.ReadVersions[Entity], 500).Result;

                        if (changes.Changes.Count > 0)
                        {
                            // The read version moves to the block's highest version, so the next
                            // fetch starts after it.
                            manager.ReadVersions[Entity] = changes.VersionBlock.MaxVersion;
                            storage.LinkStorage.SyncPullUpdate(changes.Changes.Select(LinkSyncMapperActive.ToLinkSync));

                            // 500 rows means more may follow and gives false; fewer, such as 37,
                            // gives true.
                            sendLast = changes.Changes.Count < 500;
                            AppLog.Output.WriteInformation(string.Format("{0} - Pull {1}", this.GetType().Name, changes.Changes.Count));
                        }
                        else
                        {
                            sendLast = true;
                        }

                        // Push runs report false, false; pull runs report true together with
                        // whether the last page was reached.
                        manager.SyncTaskFinished(this, true, sendLast);

                        if (sendLast == true)
                        {
                            // Read again because the pull just changed the stored links.
                            localMax = storage.LinkStorage.SyncMaxServerVersion();

                            if (!VersionMapperActive.Equals(localMax, changes.VersionTotal))
                            {
                                // Steps back to one below the smaller minimum so everything from
                                // there is pulled again, for example local 40 and server 25 give
                                // 24. A zero min stays at zero.
                                manager.ReadVersions[Entity] = VersionMapperActive.RereadVersion(localMax, changes.VersionTotal);
                                storage.LinkStorage.MarkOutsideServerVersion(changes.VersionTotal?.MinVersion ?? 0, changes.VersionTotal?.MaxVersion ?? 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a missing BucketID value or a failed web call, are
                // reported to the manager instead of escaping Execute.
                manager.SyncTaskReportError(this, ex);
            }
            finally
            {
                this.CloseClient();
            }
        }
    }
}
