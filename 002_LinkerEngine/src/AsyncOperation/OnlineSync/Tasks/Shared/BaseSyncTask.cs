/*
 * Base for sync tasks that hold one WebLynxSecureClient reference at a time, in a field guarded by
 * a private lock object. A task counts as executing exactly while that field is non-null.
 * OpenClient sets the field; CloseClient, also reached through Abandon, clears it and disposes the
 * old client. Derived tasks implement Execute and can call CheckManagerState to give up when the
 * manager has no token or current bucket.
 */
using System;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Online.Service;
using WelmeLio.Core.Architecture.Threading;

namespace Linker.Engine.AsyncOperation.OnlineSync.Tasks.Shared
{
    internal abstract class BaseSyncTask : ISyncTask
    {
        protected internal abstract SyncEntity Entity { get; }
        private readonly object _syncObject = new object();

        protected BaseSyncTask()
        {
        }

        protected object SyncObject => _syncObject;

        private WebLynxSecureClient _webLynxSecureClient;

        protected WebLynxSecureClient WebLynxClient
        {
            get
            {
                lock (_syncObject)
                {
                    return _webLynxSecureClient;
                }
            }
        }

        SyncEntity ISyncTask.Entity => Entity;

        //  Methods
        //---------------------------------
        public bool IsExecuting()
        {
            lock (_syncObject)
            {
                return _webLynxSecureClient != null;
            }
        }

        public abstract void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

        public void Abandon()
        {
            CloseClient();
        }

        protected bool CheckManagerState(ILinkSyncManagerInt linkSyncManager)
        {
            // With an empty identity token or no current bucket, the task hands itself to the
            // manager's SyncTaskClose and returns false, so the caller can stop.
            if (string.IsNullOrEmpty(linkSyncManager?.IdentityToken) || (linkSyncManager?.BucketCurrent == null))
            {
                linkSyncManager.SyncTaskClose(this);
                return false;
            }

            return true;
        }

        protected Guid GetBucketID(ILinkSyncManagerInt linkSyncManager)
        {
            // Guid.Empty is returned when either the manager or its current bucket is missing.
            return linkSyncManager?.BucketCurrent?.ID ?? Guid.Empty;
        }

        protected void OpenClient(string remoteUrl, string identityToken)
        {
            lock (_syncObject)
            {
                _webLynxSecureClient = new WebLynxSecureClient(remoteUrl, identityToken);
            }
        }

        protected void CloseClient()
        {
            WebLynxSecureClient webLynxSecureClient;

            // The field is set to null under the lock, but the client is disposed after the lock
            // is released. IsExecuting turns false at once, and Dispose does not run while other
            // threads wait on SyncObject. A second call finds null and disposes nothing.
            lock (_syncObject)
            {
                webLynxSecureClient = _webLynxSecureClient;
                _webLynxSecureClient = null;
            }

            webLynxSecureClient?.Dispose();
        }

    }
}
