/*
 * Runs one round of folder synchronisation against the remote bucket using the active protocol,
 * where pushing and pulling are separate requests. A round either pushes or pulls, not both. If
 * storage holds pending folder changes, they go to the server as one delta and the task returns.
 * Otherwise the server is asked for changes newer than the manager's folder read version, and
 * those are written to storage. The read version kept by the manager is the state carried from
 * round to round.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Extension;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Mapper;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Active.Common;
using Linker.Online.Model.Sync.Active.Folder;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.Linq;


namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active {
	internal class SyncFolderTask: BaseSyncTask {
		#region Constructor
		internal SyncFolderTask() {
		}
		#endregion

		#region Execute
		protected internal override SyncEntity Entity
			=> SyncEntity.Folder;

		/// <summary>
		/// Any exception, including one surfaced through Wait or Result on the client calls, goes
		/// to the manager's error report. CloseClient runs in finally, even when the failure came
		/// before OpenClient.
		/// </summary>
		public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor) {
			var manager = tmManager as ILinkSyncManagerInt;

			if (!CheckManagerState(manager)) {
				return;
			}

			try {
				using (var storage = manager.LinkStorageOpen()) {
					OpenClient(manager.RemoteUrl, manager.IdentityToken);

					var storageVersion = storage.FolderStorage.SyncMaxServerVersion();
					// Seeds the folder read version from the highest server version already
					// stored, when none is set yet. For example, a stored maximum of 42 gives 42,
					// and an empty store gives 0.
					manager.ReadVersions.SetIfMissing(Entity, storageVersion.MaxServerVersion ?? 0);

					// Send updated/deleted items to server
					var localChanges = new FolderSync {
						VersionTotal = storageVersion.ToDomain(),
						VersionBlock = null,
						Changes = storage.FolderStorage.SyncPushFetch(500)
							.Select(folder => new FolderReference {
							 ID = folder.ID,
							 Change = folder.Deleted ? SyncChange.Delete : SyncChange.Update,
							 Data = folder.Deleted ? null : new FolderData {
								 ParentID = folder.ParentID,
								 Name = folder.Name,
								 Depth = folder.Depth,
							 },
							 ServerVersion = folder.ServerVersion ?? 0
						  }).ToList()
					};

					// A non-empty push ends the round. The delta is awaited, the sent IDs are
					// marked pushed, and the manager is told nothing was received and nothing
					// should continue, so the pull waits for a later round. Deleted folders are
					// sent as Delete with no data; all others are sent as Update with parent, name
					// and depth.
					if (localChanges.Changes.Count > 0) {
						WebLynxClient.SynchronisationActive.FoldersSyncDelta(
						  manager.BucketID.Value,
						  localChanges).Wait();

						// Makr sucesfull updates on local storage
						storage.FolderStorage.SyncPushComplete(localChanges.Changes.Select(change => change.ID));

						// Notify manager about update
						manager.SyncTaskFinished(this, false, false);

						AppLog.Output.WriteInformation($"{GetType().Name} - Push {localChanges.Changes.Count}");

						return;
					}

					// Requests changes after the current read version, passing a page size of 500.
					var serverChanges = WebLynxClient.SynchronisationActive.FoldersFetchChanged(
					  manager.BucketID.Value,
					  manager.ReadVersions[Entity],
					  500).Result;

					// Becomes true when there is nothing left to pull for now: either an empty
					// pull, or a page below 500. For example, 120 received gives true, and exactly
					// 500 gives false.
					var syncCnntinue = false; // Sync continues - ask for next interval

					// Write remote changes to storage
					if (serverChanges.Changes.Count > 0) {
						// Moves the read version to the top of the received block, so the next
						// pull starts after it.
						manager.ReadVersions[Entity] = serverChanges.VersionBlock.MaxVersion;

						// Deletions are applied first. Every other change is stored as not
						// deleted, with the server's version.
						storage.FolderStorage.SyncPullDelete(serverChanges.Changes
						  .Where(change => change.Change == SyncChange.Delete)
						  .Select(change => change.ID));

						storage.FolderStorage.SyncPullUpdate(serverChanges.Changes
						  .Where(change => change.Change != SyncChange.Delete)
						  .Select(change => new Storage.Contract.Model.Sync.FolderSync {
							  ID = change.ID,
							  ParentID = change.Data.ParentID,
							  Name = change.Data.Name,
							  Depth = change.Data.Depth,
							  Deleted = false,
							  ServerVersion = change.ServerVersion,
						  }));

						// Check for more changes or local changes
						syncCnntinue = serverChanges.Changes.Count < 500;

						AppLog.Output.WriteInformation($"{GetType().Name} - Pull {serverChanges.Changes.Count}");
					} else {
						syncCnntinue = true;
					}

					// Reports a pull round, with the second argument true even when nothing
					// arrived.
					manager.SyncTaskFinished(this, true, syncCnntinue);

					// Verify server version
					if (syncCnntinue) {
						storageVersion = storage.FolderStorage.SyncMaxServerVersion();

						// Runs only once caught up. The stored span is recomputed and compared
						// with the server's total. On a mismatch, the read version is rewound via
						// RereadVersion, and the server's min and max (0 when the total is absent)
						// are passed to MarkOutsideServerVersion.
						if (!VersionMapperActive.Equals(storageVersion, serverChanges.VersionTotal)) {
							manager.ReadVersions[Entity] = VersionMapperActive.RereadVersion(storageVersion, serverChanges.VersionTotal);

							storage.FolderStorage.MarkOutsideServerVersion(
							  serverChanges.VersionTotal?.MinVersion ?? 0,
							  serverChanges.VersionTotal?.MaxVersion ?? 0);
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
