/*
 * Runs one tag synchronisation step per call of Execute, where each tag carries a name and a
 * display colour. Pending local tags, at most 500, are pushed with that data, or with no data when
 * deleted. Only when none are pending does it pull up to 500 changes after the manager's read
 * version for this entity. It splits them into deletions by ID and updates with data, and advances
 * the read version. A short page leads to a version-statistics check that can rewind the read
 * version and mark out-of-range local tags. Failures go to the manager, and the client is closed
 * in every case.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Model.Sync.Active.Tag;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active
{
    internal class SyncTagTask : BaseSyncTask
    {
        internal SyncTagTask() { }

        protected internal override SyncEntity Entity { get { return SyncEntity.Tag; } }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            ILinkSyncManagerInt manager = tmManager as ILinkSyncManagerInt;
            if (!CheckManagerState(manager))
                return;
            try
            {
                using (IWebLynxSync storage = manager.LinkStorageOpen())
                {
                    TagSync changes;
                    bool sendLast = false;

                    this.OpenClient(manager.RemoteUrl, manager.IdentityToken);

                    var localMax = storage.TagStorage.SyncMaxServerVersion();
                    manager.ReadVersions.SetIfMissing(this.Entity, localMax.MaxServerVersion ?? 0);

                    changes = new TagSync()
                    {
                        VersionTotal = VersionMapperActive.ToDomain(localMax),
                        VersionBlock = null,
                        Changes = storage.TagStorage.SyncPushFetch(500)
                            .Select(tag =>
                            {
                                // Deleted tags are sent as Delete with Data null, others as Update
                                // with their name and display colour; a null server version is
                                // sent as 0.
                                var mappedTag = new TagReference()
                                {
                                    ID = tag.ID,
                                    Change = (tag.Deleted) ? Online.Constants.SyncChange.Delete : Online.Constants.SyncChange.Update,
                                    Data = (tag.Deleted) ? null :
                                        new TagData()
                                        {
                                            Name = tag.Name,
                                            DisplayColor = tag.DisplayColor
                                        },
                                    ServerVersion = tag.ServerVersion ?? 0
                                };

                                return mappedTag;
                            })
                            .ToList()
                    };

                    if (changes.Changes.Count > 0)
                    {
                        this.WebLynxClient.SynchronisationActive.TagsSyncDelta(manager.BucketID.Value, changes).Wait();
                        // Completion is keyed by tag ID only; it is skipped when TagsSyncDelta
                        // threw, so those tags stay pending.
                        storage.TagStorage.SyncPushComplete(changes.Changes.Select(change => change.ID));

                        // Ends a push run; pulling waits for a run with nothing pending.
                        manager.SyncTaskFinished(this, false, false);
                        AppLog.Output.WriteInformation(string.Format("{0} - Push {1}", this.GetType().Name, changes.Changes.Count));
                    }
                    else
                    {
                        // Fetches up to 500 tag changes after the stored read version; the
                        // response's VersionTotal is what the check below compares against.
                        changes = this.WebLynxClient.SynchronisationActive.TagsFetchChanged(manager.BucketID.Value, manager.ReadVersions[Entity], 500).Result;

                        if (changes.Changes.Count > 0)
                        {
                            manager.ReadVersions[Entity] = changes.VersionBlock.MaxVersion;
                            // Deletions are removed by ID; their Data is not read.
                            storage.TagStorage.SyncPullDelete(changes.Changes.Where(change => change.Change == Online.Constants.SyncChange.Delete).Select(change => change.ID));
                            // Every non-delete change must carry Data, since Name and DisplayColor
                            // are read from it; these rows are stored with Deleted false.
                            storage.TagStorage.SyncPullUpdate(
                                changes.Changes.Where(change => change.Change != Online.Constants.SyncChange.Delete)
                                .Select(change => new Linker.Storage.Contract.Model.Sync.TagSync()
                                {
                                    ID = change.ID,
                                    Name = change.Data.Name,
                                    DisplayColor = change.Data.DisplayColor,
                                    Deleted = false,
                                    ServerVersion = change.ServerVersion
                                })
                            );

                            // 500 changes leave sendLast false; fewer, for example 80, set it
                            // true.
                            sendLast = changes.Changes.Count < 500;
                            AppLog.Output.WriteInformation(string.Format("{0} - Pull {1}", this.GetType().Name, changes.Changes.Count));
                        }
                        else
                        {
                            sendLast = true;
                        }

                        // Pull runs pass true plus whether the end was reached; push runs passed
                        // false, false.
                        manager.SyncTaskFinished(this, true, sendLast);

                        if (sendLast == true)
                        {
                            // Read again after the pull changed the stored tags.
                            localMax = storage.TagStorage.SyncMaxServerVersion();
                            
                            if (!VersionMapperActive.Equals(localMax, changes.VersionTotal))
                            {
                                // Rewinds to one below the smaller minimum version so that range
                                // is pulled again, for example 40 and 25 give 24; a zero min gives 0.
                                manager.ReadVersions[Entity] = VersionMapperActive.RereadVersion(localMax, changes.VersionTotal);
                                // The server's min and max bound the marking, with 0 for both when
                                // VersionTotal is null.
                                storage.TagStorage.MarkOutsideServerVersion(changes.VersionTotal?.MinVersion ?? 0, changes.VersionTotal?.MaxVersion ?? 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a missing BucketID value, is reported here rather than
                // thrown.
                manager.SyncTaskReportError(this, ex);
            }
            finally
            {
                this.CloseClient();
            }
        }
    }
}
