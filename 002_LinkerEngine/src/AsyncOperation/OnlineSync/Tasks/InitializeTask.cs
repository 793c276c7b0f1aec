/*
 * Authenticates a sync run. It exchanges the stored refresh token for a new token set, fetches the
 * configured bucket with the new identity and passes both to InitialisationComplete, which sets
 * the manager's next state.
 */
using System;
using System.Collections.Generic;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Service;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.REST.Client.Errors.Shared;
using REST=WelmeLio.Core.REST.Client.Helper.ErrorFormatter;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks
{
    internal class InitializeTask : BaseSyncTask
    {
        internal InitializeTask()
        {
        }

        protected internal override SyncEntity Entity => SyncEntity.None;

        public override void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            var syncSchedule = tmManager as ILinkSyncManagerInt;

            // Also covers a manager that does not implement the interface, since the
            // null-conditional then yields null.
            if (string.IsNullOrEmpty(syncSchedule?.RemoteUrl))
                return;

            if (!syncSchedule.BucketID.HasValue)
                return;

            try
            {
                TokenSet tokenSet;

                using (var client = new WebLynxOpenClient(syncSchedule.RemoteUrl))
                {
                    // .Result blocks this executor thread. A failed refresh surfaces wrapped in
                    // another exception, which SyncTaskReportError unwraps.
                    tokenSet = client.User.Refresh(syncSchedule.RefreshToken).Result;
                }

                Bucket bucket = null;

                try
                {
                    using (var client = new WebLynxSecureClient(syncSchedule.RemoteUrl, tokenSet.Identity))
                    {
                        bucket = client.Buckets.BucketFetch(syncSchedule.BucketID.GetValueOrDefault()).GetAwaiter().GetResult();
                    }
                }
                catch (RemoteAPIException rem)
                {
                    // A bucket fetch rejected by the server is only logged, and initialisation
                    // still completes with a null bucket.
                    AppLog.Output.WriteInformation(REST.FormatError(rem), "Remote Error", "Sync Initialize");
                }

                syncSchedule.InitialisationComplete(tokenSet, bucket);
            }
            catch (Exception e)
            {
                // Covers refresh failures and any other error. The manager then chooses between
                // initialising again and SyncFail.
                syncSchedule.SyncTaskReportError(this, e);
            }
        }
    }
}
