/*
 * Internal contract between a sync manager and its sync tasks. It exposes the remote URL, tokens,
 * bucket and read versions, and receives each task's finish, close and error reports.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Common;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Storage.Contract.Interface.Sync;
using System;

namespace Linker.Engine.AsyncOperation.OnlineSync.Interfaces
{
    interface ILinkSyncManagerInt
	{
		string RemoteUrl { get; }
		string RefreshToken { get; }
		string IdentityToken { get; }
		Guid? BucketID { get; }
		Bucket BucketCurrent { get; }
		ReadVersionCollection ReadVersions { get; }

		void InitialisationComplete(TokenSet tokenSet, Bucket bucket);
		IWebLynxSync LinkStorageOpen();
		/// <summary>
		/// directionPull says which way the finished task synced, and syncComplete is reported
		/// separately.
		/// </summary>
		void SyncTaskFinished(ISyncTask syncTaskSender, bool directionPull, bool syncComplete);
		void SyncTaskClose(ISyncTask syncTask);
		void SyncTaskReportError(ISyncTask syncTaskSender, Exception error);
    }
}
