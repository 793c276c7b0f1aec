/*
 * Runs the same passive push-then-pull round for folders, with records keyed by Guid. Up to 500
 * local changes are serialized and sent along with the manager's read version for this entity, and
 * the server's reply is staged in a temporary file. Pushed IDs are then marked complete. Pulled
 * deletions are applied before pulled updates, and the read version moves to the highest version
 * received. When the push emptied the queue, the local and server version ranges are compared, and
 * any mismatch rewinds the read version and marks rows outside the server range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Extension;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Storage.Contract.Interface.Sync;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Contract.Model.Sync.Version;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Helper;
using WelmeLio.Core.IO.SyncStore.ModelFile;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Passive
{
    /// <summary>
    /// Passive sync task for folders, whose records are keyed by Guid.
    /// </summary>
    class SyncFolderTask : BaseSyncTask
    {
        internal SyncFolderTask()
        {
        }

        /// <summary>
        /// Key for the sync file path and for this entity's entry in ReadVersions.
        /// </summary>
        protected internal override SyncEntity Entity
        {
            get
            {
                return SyncEntity.Folder;
            }
        }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            ILinkSyncManagerV2Int syncManagerV2 = tmManager as ILinkSyncManagerV2Int;
            String syncFile = syncManagerV2.MakeEntityPath(Entity);
            // An early return skips the try block, so no file, client or CloseClient call is
            // involved.
            if (!this.CheckManagerState(syncManagerV2))
            {
                return;
            }
            try
            {
                // Temporary response file; FileMode.Create overwrites any stale copy and
                // DeleteOnClose removes it when the block exits.
                using (FileStream sfFile = new FileStream(syncFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None,
                    32768, FileOptions.DeleteOnClose))
                using (var sync = syncManagerV2.LinkStorageOpen())
                {
                    Boolean completePush = false;
                    Boolean marked = false;

                    FileAcessor<Guid, FolderData> fileAcessor = new FileAcessor<Guid, FolderData>(new FolderSerilaizerV2());

                    //Collect Changes from the Server
                    OpenClient(syncManagerV2.RemoteUrl, syncManagerV2.IdentityToken);
                    VersionSync maxVersion = sync.FolderStorage.SyncMaxServerVersion();
                    // Set only on the first run for this entity: a stored max of 41 gives 42, and
                    // none gives 1.
                    syncManagerV2.ReadVersions.SetIfMissing(Entity, (maxVersion.MaxServerVersion ?? 0) + 1);

                    //PUSH
                    ulong count = 0;
                    using (MemoryStream syncPushMemory = new MemoryStream())
                    {
                        // Writes at most 500 pending changes; count feeds the completeness test
                        // below.
                        count = fileAcessor.WriteChanges(syncPushMemory, sync.FolderStorage.SyncPushFetch(500).Select((change) => LinkSyncMapperPassive.ToFolderData(change)));
                        syncPushMemory.Position = 0;
                        AppLog.Output.WriteInformation(String.Format("Pushing {0}: {1}->{2}", count, maxVersion.MinServerVersion, maxVersion.MaxServerVersion), "Sync Folder");
                        AppLog.Output.WriteInformation(DebugHelper.CompileChanges(fileAcessor, syncPushMemory), "Sync Folder");
                        // Rewound because the logging helper has already read the stream.
                        syncPushMemory.Position = 0;
                        // Blocks on .Result. The request carries the read version, and the
                        // response streams the server's changes into the temp file.
                        using (Stream resSyncStream = WebLynxClient.SynchronisationPassive.FoldersSyncChanged(GetBucketID(syncManagerV2), new StreamNoClose(syncPushMemory), syncManagerV2.ReadVersions[Entity]).Result)
                        {
                            resSyncStream.CopyTo(sfFile);
                            syncPushMemory.Position = 0;
                            // Only record headers are needed here; their IDs mark the pushed rows
                            // complete once the server call has succeeded.
                            sync.FolderStorage.SyncPushComplete(fileAcessor.QueryHeader(syncPushMemory).Select((ent) => ent.ID).ToList());
                        }
                        // Exactly 500 means the queue may not be empty yet; fewer means everything
                        // pending was pushed.
                        completePush = count < 500;
                    }

                    sfFile.Position = 0;
                    // Gets the count and version span of the downloaded records.
                    var version = fileAcessor.QueryVersionSpan(sfFile, true);
                    if (version.Count > 0)
                    {
                        // Advanced before the changes are applied, so the manager keeps it even if
                        // applying them throws.
                        syncManagerV2.ReadVersions[Entity] = version.MaxVersion ?? 0;

                        //PULL Begin
                        sfFile.Position = 0;
                        // Deletions are applied first, then the updated records are read from the
                        // rewound file and applied.
                        sync.FolderStorage.SyncPullDelete(fileAcessor.QueryDeleted(sfFile).Select((ent) => ent.ID));

                        sfFile.Position = 0;
                        sync.FolderStorage.SyncPullUpdate(fileAcessor.QueryUpdated(sfFile).Select((ent) => LinkSyncMapperPassive.ToFolderSync(ent)));
                        marked = true;
                        AppLog.Output.WriteInformation(String.Format("Pulled {0}: {1}->{2}", version.Count, version.MinVersion, version.MaxVersion), "Sync Folder");
                        sfFile.Position = 0;
                        AppLog.Output.WriteInformation(DebugHelper.CompileChanges(fileAcessor, sfFile), "Sync Folder");
                    }

                    //Notify Manager about non complete exchange
                    syncManagerV2.SyncTaskFinished(this,marked, completePush);

                    // The version check runs only after a push that emptied the queue.
                    if (completePush)
                    {
                        BlockVersion onlineVersion = WebLynxClient.SynchronisationPassive.FoldersGetVersion(GetBucketID(syncManagerV2)).Result;
                        maxVersion = sync.FolderStorage.SyncMaxServerVersion();
                        if (!VersionMapperPassive.Equals(maxVersion, onlineVersion))
                        {
                            //Mark all location "Missing" to force re-sync of version information
                            ulong lowestReference = Math.Min(maxVersion.MinServerVersion ?? 0, onlineVersion?.MinVersion ?? 0);
                            syncManagerV2.ReadVersions[Entity] = lowestReference;
                            // Rows outside the server's range are marked, and with no server
                            // version the range is 0 to 0.
                            sync.FolderStorage.MarkOutsideServerVersion(onlineVersion?.MinVersion ?? 0, onlineVersion?.MaxVersion ?? 0);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //Notify Manager about exception
                syncManagerV2.SyncTaskReportError(this, ex);
            }
            finally
            {
                // Runs after both success and a reported error.
                this.CloseClient();
            }
        }
    }
}
