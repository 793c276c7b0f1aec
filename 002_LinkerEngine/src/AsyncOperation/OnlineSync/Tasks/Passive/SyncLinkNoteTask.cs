/*
 * Runs one round of link-note synchronisation with the passive protocol, where a single request
 * both uploads local changes and returns server changes. Pending notes are serialised into a
 * memory stream and posted together with the manager's read version. The response is copied to a
 * temporary file that is deleted when closed. Pushed IDs are then marked complete, the response is
 * applied to storage as deletes followed by updates, and the read version advances to the highest
 * version received. After a partial push, local and server version spans are compared, and a
 * mismatch rewinds the read version.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Extension;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Mapper.Passive.Serializer;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.IO.Common;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Helper;
using System;
using System.IO;
using System.Linq;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Passive {
	internal class SyncLinkNoteTask: BaseSyncTask {
		#region Constructor
		internal SyncLinkNoteTask() {
		}
		#endregion

		#region Execute
		protected internal override SyncEntity Entity
			=> SyncEntity.LinkNote;

		public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor) {
			var manager = tmManager as ILinkSyncManagerV2Int;
			var filename = manager.MakeEntityPath(Entity);

			if (!CheckManagerState(manager)) {
				return;
			}

			// The response file uses a 32 KB buffer, no sharing and DeleteOnClose, so it is
			// removed when the using block ends, including on an exception.
			try {
				// Open temp file and storage
				using (var fileData = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 0x8000, FileOptions.DeleteOnClose))
				using (var storage = manager.LinkStorageOpen()) {
					var syncCnntinue = false; // Sync continues - ask for next interval
					var updateReceived = false;   // Store notification about recevied update
					var entityAcessor
						= new FileAcessor<long, LinkNoteData>(new LinkNoteSerilaizerV2());

					OpenClient(manager.RemoteUrl, manager.IdentityToken);

					var storageVersion = storage.LinkNoteStorage.SyncMaxServerVersion();
					// Seeds the read version one past the highest stored server version when none
					// is set. For example, a stored maximum of 42 gives 43, and an empty store
					// gives 1.
					manager.ReadVersions.SetIfMissing(Entity, (storageVersion.MaxServerVersion ?? 0) + 1);

					// Send updated/deleted items to server
					using (var stream = new MemoryStream()) {
						// Serialises the pending notes fetched with a batch size of 500. pushCount
						// is later compared with 500.
						var pushCount = entityAcessor.WriteChanges(stream, storage.LinkNoteStorage.SyncPushFetch(500).Select(change => LinkSyncMapperPassive.ToLinkNoteData(change)));

						// The stream is rewound before each read, because writing and logging both
						// leave it at the end.
						stream.Position = 0;

						AppLog.Output.WriteInformation($"Pushing {pushCount}: {storageVersion.MinServerVersion}->{storageVersion.MaxServerVersion}", "Sync Note");
						AppLog.Output.WriteInformation(DebugHelper.CompileChanges(entityAcessor, stream), "Sync Note");

						stream.Position = 0;

						using (var response = WebLynxClient.SynchronisationPassive.LinkNotesSyncChanged(
							  base.GetBucketID(manager),
							  new StreamNoClose(stream),
							  manager.ReadVersions[Entity]).Result) {
							// Copy server response for further proccess
							response.CopyTo(fileData);

							// Makr sucesfull updates on local storage
							stream.Position = 0;
							// After the request returns, every ID in the uploaded stream's header
							// is marked complete; the response is not used to choose them.
							var successfulIDs = entityAcessor.QueryHeader(stream).Select(ent => ent.ID).ToList();

							storage.LinkNoteStorage.SyncPushComplete(successfulIDs);
						}

						// A push below 500 means local changes are drained; for example, 120 gives
						// true and 500 gives false. Here the decision rests on the push size, not
						// on the pull.
						syncCnntinue = pushCount < 500;
					}

					fileData.Position = 0;
					// A Count of 0 means the server sent no entities, and storage is left
					// untouched.
					var minMax = entityAcessor.QueryVersionSpan(fileData, true);

					if (minMax.Count > 0) {
						manager.ReadVersions[Entity] = minMax.MaxVersion ?? 0;

						// Each query reads from the file's current position, so the position is
						// reset before the deletes, the updates and the debug dump.
						fileData.Position = 0;
						storage.LinkNoteStorage.SyncPullDelete(entityAcessor.QueryDeleted(fileData)
						  .Select(ent => ent.ID));

						fileData.Position = 0;
						storage.LinkNoteStorage.SyncPullUpdate(entityAcessor.QueryUpdated(fileData)
						  .Select(ent => LinkSyncMapperPassive.ToLinkNoteSync(ent)));

						updateReceived = true;

						AppLog.Output.WriteInformation($"Pulled {minMax.Count}: {minMax.MinVersion}->{minMax.MaxVersion}", "Sync Note");
						fileData.Position = 0;

						AppLog.Output.WriteInformation(DebugHelper.CompileChanges(entityAcessor, fileData), "Sync Note");
					}

					// updateReceived is true only when the response held entities.
					manager.SyncTaskFinished(this, updateReceived, syncCnntinue);

					// Verify server version
					if (syncCnntinue) {
						var serverVersion = WebLynxClient.SynchronisationPassive.LinkNotesGetVersion(GetBucketID(manager)).Result;
						storageVersion = storage.LinkNoteStorage.SyncMaxServerVersion();

						if (!VersionMapperPassive.Equals(storageVersion, serverVersion)) {
							// On a mismatch, the read version drops to the smaller of the local
							// and server minimum, with missing minima counted as 0. For example,
							// local min 10 and server min 7 give 7.
							manager.ReadVersions[Entity] = Math.Min(
							  storageVersion.MinServerVersion ?? 0,
							  serverVersion?.MinVersion ?? 0);

							storage.LinkNoteStorage.MarkOutsideServerVersion(
							  serverVersion?.MinVersion ?? 0,
							  serverVersion?.MaxVersion ?? 0);
						}
					}
				}// using;
			} catch (Exception ex) {
				manager.SyncTaskReportError(this, ex);
			} finally {
				CloseClient();
			}
		}
		#endregion
	}
}
