/*
 * Runs one passive synchronisation round for tag pages against the remote service. Up to 500
 * pending local changes are serialized into memory and uploaded. The server's reply is spooled
 * into a temporary file, and the pulled records are applied to local tag page storage. The
 * manager's per-entity read version is both the cursor sent with the upload and the value advanced
 * from the pulled version span. After the round is reported, a round whose push batch was not full
 * compares local and server version ranges and, on a mismatch, rewinds the cursor and marks
 * records outside the server range.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Common;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Extension;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Helper;
using WelmeLio.Core.IO.SyncStore.ModelFile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Passive
{
    class SyncTagPageTask : BaseSyncTask
    {
        internal SyncTagPageTask() { }

        protected override internal SyncEntity Entity
        {
            get { return SyncEntity.TagPage; }
        }

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            var manager = tmManager as ILinkSyncManagerV2Int;

            string filePath = manager.MakeEntityPath(this.Entity);

            // Returning here happens before the try, so CloseClient in the finally block runs only
            // for rounds that get past this check.
            if (!this.CheckManagerState(manager))
                return;

            try
            {
                // DeleteOnClose makes this a scratch spool that is removed when the block ends.
                // FileMode.Create truncates any leftover file at the same path.
                using (FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 32768, FileOptions.DeleteOnClose))
                {
                    using (var ws = manager.LinkStorageOpen())
                    {
                        bool nextRequired = false, cahngesDone = false;

                        var fileReader = new FileAcessor<Online.Model.Sync.Passive.Common.LocationKey, Online.Model.Sync.Passive.Entity.TagPageData>(new TagPageSerilaizerV2());

                        this.OpenClient(manager.RemoteUrl, manager.IdentityToken);

                        var serverVersion = ws.TagPageStorage.SyncMaxServerVersion();

                        // This only seeds a cursor when none is stored yet. A local maximum server
                        // version of 41 gives 42, and no known version gives 1.
                        manager.ReadVersions.SetIfMissing(this.Entity, serverVersion.MaxServerVersion.GetValueOrDefault() + 1);

                        ulong pushChanges = 0;

                        using (MemoryStream stream = new MemoryStream())
                        {
                            // SyncPushFetch(500) caps the batch. WriteChanges returns how many
                            // records it serialized, and that count later decides nextRequired.
                            pushChanges = fileReader.WriteChanges(stream, ws.TagPageStorage.SyncPushFetch(500).Select((change) => LinkSyncMapperPassive.ToTagPageData(change)));
                            stream.Position = 0;
                            AppLog.Output.WriteInformation(string.Format("Pushing {0}: {1}->{2}", pushChanges, serverVersion.MinServerVersion, serverVersion.MaxServerVersion), "Sync Tag Page");
                            // Building the log text reads the stream forward, so the position is
                            // reset again before the upload.
                            AppLog.Output.WriteInformation(DebugHelper.CompileChanges(fileReader, stream), "Sync Tag Page");
                            stream.Position = 0;

                            // The memory stream is read again after this call, which is why the
                            // upload gets it through StreamNoClose. .Result blocks this thread
                            // until the response stream is available.
                            using (Stream response = this.WebLynxClient.SynchronisationPassive.TagPagesSyncChanged(this.GetBucketID(manager), new StreamNoClose(stream), manager.ReadVersions[this.Entity]).Result)
                            {
                                response.CopyTo(file);
                                stream.Position = 0;

                                // Completed entries are built here from the fully deserialized
                                // uploaded records, not from headers only. Those records are
                                // marked as pushed once the server has answered.
                                var completed = fileReader.QueryEntity(stream, (ent) => true).Select((ent) => LinkSyncMapperPassive.ToTagPageSync(ent)).ToList();
                                ws.TagPageStorage.SyncPushComplete(completed);

                            }
                            // This is true when the batch was not full. For example, 120 pushed
                            // gives true, and exactly 500 gives false.
                            nextRequired = pushChanges < 500;
                        }

                        file.Position = 0;
                        // The span counts the records in the server reply and gives their lowest
                        // and highest version. An empty reply leaves the cursor and storage
                        // untouched.
                        var span = fileReader.QueryVersionSpan(file, true);
                        if (span.Count > 0)
                        {
                            // The cursor moves to the highest pulled version, and that value is
                            // what the next round's upload sends.
                            manager.ReadVersions[this.Entity] = span.MaxVersion.GetValueOrDefault();

                            file.Position = 0;
                            // The filter accepts every record, so the whole reply is applied to
                            // storage in file order.
                            ws.TagPageStorage.SyncPullUpdate(fileReader.QueryEntity(file, (ent) => true).Select((ent) => LinkSyncMapperPassive.ToTagPageSync(ent)));
                            cahngesDone = true;
                            AppLog.Output.WriteInformation(string.Format("Pulled {0}: {1}->{2}", span.Count, span.MinVersion, span.MaxVersion), "Sync Tag Page");
                            file.Position = 0;
                            AppLog.Output.WriteInformation(DebugHelper.CompileChanges(fileReader, file), "Sync Tag Page");
                        }

                        // The manager receives the outcome flags before the version check below,
                        // so that check does not affect what is reported.
                        manager.SyncTaskFinished(this, cahngesDone, nextRequired);

                        if (nextRequired)
                        {
                            var versionDetails = this.WebLynxClient.SynchronisationPassive.TagPagesGetVersion(this.GetBucketID(manager)).Result;
                            serverVersion = ws.TagPageStorage.SyncMaxServerVersion();
                            // When the locally known server range differs from the one the service
                            // reports, the cursor is rewound to the lower of both minimums. For
                            // example, local 10 and server 7 give 7. A null reply counts as 0 for
                            // each bound.
                            if (!VersionMapperPassive.Equals(serverVersion, versionDetails))
                            {
                                var id = Math.Min(serverVersion.MinServerVersion.GetValueOrDefault(), versionDetails?.MinVersion.GetValueOrDefault() ?? 0);
                                manager.ReadVersions[this.Entity] = id;
                                ws.TagPageStorage.MarkOutsideServerVersion(versionDetails?.MinVersion.GetValueOrDefault() ?? 0, versionDetails?.MaxVersion.GetValueOrDefault() ?? 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in transfer, parsing or storage are reported to the manager, not
                // rethrown. The using blocks have already disposed the storage session and deleted
                // the spool file by this point.
                manager.SyncTaskReportError(this, ex);
            }
            finally
            {
                this.CloseClient();
            }
        }
    }
}
