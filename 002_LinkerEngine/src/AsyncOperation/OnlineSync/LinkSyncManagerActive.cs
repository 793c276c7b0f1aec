/*
 * Drives background synchronisation between local link storage and a remote service as a small
 * state machine. The queue thread's idle callback runs that machine. Setting the remote URL, the
 * bucket or the enable flag, or calling UpdateSyncEntities, marks entities in a shared bitmask and
 * wakes the thread. OnIdle then queues an InitializeTask, per-entity sync tasks or a CleanupTask,
 * depending on State. Tasks call back through ILinkSyncManagerInt to report initialisation,
 * completion, closing or errors, which clears or re-sets bits and moves State on. The settings,
 * the bitmask, the read versions and the event delegates are guarded by SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.AsyncOperation.OnlineSync.Common;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Events;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Active;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Services;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Service;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.REST.Client.Errors.Shared;
using REST=WelmeLio.Core.REST.Client.Helper.ErrorFormatter;

namespace Linker.Engine.AsyncOperation.OnlineSync
{
    public class LinkSyncManagerActive : WelmeLio.Core.Architecture.Threading.ThreadQueue<ISyncTask, WelmeLio.Core.Architecture.Threading.Executor.ExecutorPool<ISyncTask>>, ILinkSyncManagerInt
    {
        private readonly ILinkerIdentityService _linkerIdentityService;
        private readonly IWebLynxStorage _linkerStorage;
        /// <summary>
        /// Per-entity read versions kept for sync tasks. An entity's entry is removed when its task
        /// completes or closes, and the entities it still reports are merged back into the pending
        /// mask during cleanup.
        /// </summary>
        private readonly ReadVersionCollection _readVersions = new ReadVersionCollection();
        
        private string _remoteURL = string.Empty;
        /// <summary>
        /// Bitmask of entities still to sync. A task clears its own bit when it completes and sets
        /// it again when it ends incomplete.
        /// </summary>
        private SyncEntity _entitiesNeedingSync;
        private ManagerState _managerState;
        private bool _bEnableSync;
        private Guid? _bucketID;

        internal LinkSyncManagerActive(LinkerDocument linkerDocument)
        {
            _linkerIdentityService = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();
            // Sync sessions are opened from this clone in LinkStorageOpen.
            _linkerStorage = linkerDocument.LinkerStorage.Clone();

            // Uses at least four worker threads and more on larger machines: 2 processors give 4,
            // 8 give 8.
            Executor.RequiredThreads = Math.Max(4, Environment.ProcessorCount);
            Executor.ThreadPriority = System.Threading.ThreadPriority.Lowest;
        }

        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        #region Public Parameters

        public bool SynchronizationEnabled
        {
            get
            {
                lock (this.SyncObject)
                {
                    return _bEnableSync;
                }
            }

            set
            {
                lock (this.SyncObject)
                {
                    // Only a real change resets the mask to All, so assigning the same value again
                    // does not force a full resync. Disabling also resets the mask, but CheckStart
                    // then does nothing because CanExecute fails.
                    if (!Equals(_bEnableSync, value))
                    {
                        _bEnableSync = value;

                        _entitiesNeedingSync = SyncEntity.All;
                        
                        CheckStart();
                    }
                }
            }
        }

        public string RemoteUrl
        {
            get
            {
                lock (this.SyncObject)
                {
                    return _remoteURL;
                }
            }

            set
            {
                lock (this.SyncObject)
                {
                    // As with the enable flag, a changed URL makes every entity resync on the next
                    // pass.
                    if (!String.Equals(_remoteURL, value))
                    {
                        _remoteURL = value;

                        _entitiesNeedingSync = SyncEntity.All;

                        CheckStart();
                    }
                }
            }
        }

        public string RefreshToken => this._linkerIdentityService.Token.Refresh;

        public Guid? BucketID
        {
            get
            {
                lock (this.SyncObject)
                {
                    return _bucketID;
                }
            }

            set
            {
                lock (this.SyncObject)
                {
                    // A changed bucket forces a full resync. StateChanged is raised here while
                    // SyncObject is still held, so its handlers run under the lock.
                    if (!Equals(_bucketID, value))
                    {
                        _bucketID = value;
                        _entitiesNeedingSync = SyncEntity.All;
                        OnStateChanged();
                        CheckStart();
                    }
                }
            }
        }

        public Bucket BucketCurrent
        {
            get
            {
                return null;
            }

            set
            {
                
            }
        }

        public ManagerState State
        {
            get
            {
                lock (this.SyncObject)
                {
                    return _managerState;
                }
            }
            // Assigning State does not raise StateChanged.
            private set
            {
                lock (this.SyncObject)
                {
                    _managerState = value;
                }
            }
        }

        string ILinkSyncManagerInt.IdentityToken => _linkerIdentityService.IdentityToken;
        ReadVersionCollection ILinkSyncManagerInt.ReadVersions => this._readVersions;

        #endregion

        #region Private Parameters

        /// <summary>
        /// Tasks waiting in the queue plus tasks running on executor threads. OnIdle queues nothing
        /// new while this is above zero.
        /// </summary>
        private int ActiveSyncs => TasksQueued + this.Executor.UsedThreads;

        private SyncEntity EntitiesNeedingSync
        {
            get
            {
                lock (this.SyncObject)
                {
                    return this._entitiesNeedingSync;
                }
            }
        }

        #endregion

        /// <summary>
        /// Starting sets Initializing, so the first idle pass queues an InitializeTask. Stopping
        /// sets Stopped, which OnIdle handles the same way if the thread runs again.
        /// </summary>
        public void StartService(bool start)
        {
            if (start)
            {
                this.Thread_Start();
                State = ManagerState.Initializing;
            }
            else
            {
                this.Thread_Stop();
                State = ManagerState.Stopped;
            }
        }
        
        public void UpdateSyncEntities(SyncEntity syncEntity)
        {
            lock (this.SyncObject)
            {
                // Adds bits without clearing any: a mask of Folder updated with Link becomes
                // Folder|Link.
                this._entitiesNeedingSync |= syncEntity;
                CheckStart();
            }
        }

        #region Events - public

        private event EventHandler _eventStateChanged;

        public event EventHandler StateChanged
        {
            add
            {
                lock (this.SyncObject)
                {
                    _eventStateChanged += value;
                }
            }
            remove
            {
                lock (this.SyncObject)
                {
                    _eventStateChanged -= value;
                }
            }
        }

        /// <summary>
        /// Copies the delegate under the lock and invokes the copy outside it. Subscribers added or
        /// removed during the call do not affect this invocation, and handlers run without
        /// SyncObject held.
        /// </summary>
        protected internal virtual void OnStateChanged()
        {
            EventHandler eventHandler;

            lock (this.SyncObject)
            {
                eventHandler = _eventStateChanged;
            }

            eventHandler?.Invoke(this, EventArgs.Empty);
        }

        private event SyncEntitiesEventDelegate _eventEntitiesSynced;

        public event SyncEntitiesEventDelegate EntitiesSynced
        {
            add
            {
                lock (this.SyncObject)
                {
                    _eventEntitiesSynced += value;
                }
            }
            remove
            {
                lock (this.SyncObject)
                {
                    _eventEntitiesSynced -= value;
                }
            }
        }

        protected internal virtual void OnEntitiesSynced(SyncEntity syncEntity)
        {
            // A None entity, such as the one carried by the initialise and cleanup tasks, raises
            // nothing.
            if(syncEntity == SyncEntity.None) return;

            SyncEntitiesEventDelegate eventHandler;

            lock (this.SyncObject)
            {
                eventHandler = _eventEntitiesSynced;
            }

            eventHandler?.Invoke(this, new SyncEntitiesEventArgs(syncEntity));
        }
        #endregion

        #region overrides
        protected override void OnCallerStarting()
        {
            base.OnCallerStarting();
        }

        /// <summary>
        /// The queue thread calls this when idle and waits for the returned value before the next
        /// call. That value is 500 normally and 5000 for states that need no prompt recheck. While
        /// the settings prevent execution, it returns the base wait instead.
        /// </summary>
        protected override int OnIdle()
        {
            int activeSyncs = this.ActiveSyncs;

            int queueDefaultWait = 500;

            if (!CanExecute())
            {
                return base.OnIdle();
            }

            // is our idle time over
            if (activeSyncs > 0)
            {
                return queueDefaultWait; // no point in adding to the queue more as threads are running
            }

            // check what needs to be done
            try
            {
                // Each pass advances at most one step. For example, SyncCleanup queues the cleanup
                // task, merges the read-version entities into the mask and moves to SyncPending or
                // Synchronised, and the next pass acts on that new state.
                switch (this.State)
                {
                    case ManagerState.Stopped:
                    case ManagerState.Initializing:
                        // Stopped is handled like Initializing, so restarting runs authentication
                        // again.
                        this.Task_List.Push(new InitializeTask(), true);
                        break;
                    case ManagerState.InitializingFail:
                        queueDefaultWait = 5000; // come back much later
                        break;
                    case ManagerState.SyncPending:
                        if (this.EntitiesNeedingSync != SyncEntity.None)
                        {
                            // Queues one task per set bit. ActiveSyncs is then non-zero, so later
                            // passes wait instead of queuing duplicates until every task has
                            // finished.
                            this.StartRequiredSyncTasks();
                        }
                        else
                        {
                            State = ManagerState.Synchronised;
                        }
                        break;
                    case ManagerState.SyncCleanup:
                        this.Task_List.Push(new CleanupTask(), false);
                        // Runs after the cleanup task is queued, so entities whose read versions
                        // remain come back as pending.
                        UpdateSyncEntitiesFromVersion();
                        if (this.EntitiesNeedingSync != SyncEntity.None)
                        {
                            State = ManagerState.SyncPending;
                        }
                        else
                        {
                            State = ManagerState.Synchronised;
                        }
                        break;
                    case ManagerState.Synchronised:
                        if (this.EntitiesNeedingSync != SyncEntity.None)
                        {
                            State = ManagerState.SyncPending;
                        }
                        else
                        {
                            queueDefaultWait = 5000; // come back much later
                        }
                        break;
                    case ManagerState.SyncFail:
                        queueDefaultWait = 5000; // come back much later
                        break;
                }

            }
            catch (Exception e)
            {
                // Errors here are only logged. State is left unchanged, so the next pass tries the
                // same step again.
                AppLog.Output.WriteError("Back ground check", e);
            }

            return queueDefaultWait;
        }

        protected override void OnThreadStopped(bool bIntended)
        {
            base.OnThreadStopped(bIntended);
        }
        #endregion

        #region interface ILinkSyncManagerInt
        /// <summary>
        /// Replaces the identity token and derives State from the resulting identity state.
        /// Authenticated starts a full sync, NeedRefresh repeats initialisation, and NoUser or
        /// NeedLogin stops at InitializingFail. Any other identity state leaves State as it was.
        /// </summary>
        void ILinkSyncManagerInt.InitialisationComplete(TokenSet tokenSet, Bucket bucket)
        {
            lock (this.SyncObject)
            {
                _linkerIdentityService.Token = tokenSet;

                switch (this._linkerIdentityService.State)
                {
                    case IdentityState.Authenticated:
                        this._managerState = ManagerState.SyncPending;
                        this._entitiesNeedingSync = SyncEntity.All;
                        break;
                    case IdentityState.NeedRefresh:
                        this._managerState = ManagerState.Initializing;
                        break;
                    case IdentityState.NoUser:
                    case IdentityState.NeedLogin:
                        this._managerState = ManagerState.InitializingFail;
                        break;
                }
            }
        }

        IWebLynxSync ILinkSyncManagerInt.LinkStorageOpen()
        {
            return this._linkerStorage.CreateSync();
        }

        void ILinkSyncManagerInt.SyncTaskFinished(ISyncTask syncTaskSender, bool directionPull, bool syncComplete)
        {
            bool bNeedsCleanup = false;

            lock (this.SyncObject)
            {
                // A complete task clears its bit and its read version. An incomplete task sets its
                // bit again, so the SyncPending pass queues it once more.
                if(syncComplete)
                {
                    // Clears only this task's bit. With Tag|Link pending, a finished Tag task
                    // leaves Link; when Link also finishes, the mask is None and cleanup follows.
                    _entitiesNeedingSync &= ~syncTaskSender.Entity;
                    _readVersions.Remove(syncTaskSender.Entity);
                }
                else
                    _entitiesNeedingSync |= syncTaskSender.Entity;

                // The check is made under the lock, but State is set only after the event has been
                // raised.
                bNeedsCleanup = _entitiesNeedingSync == SyncEntity.None;

                AppLog.Output.WriteInformation($"Complete - entities: {_entitiesNeedingSync}");
            }

            // Raised outside the lock, so a handler may wait on a thread that takes SyncObject.
            if (directionPull)
            {
                // Only pulled changes are announced to EntitiesSynced subscribers.
                OnEntitiesSynced(syncTaskSender.Entity);
            }

            if (bNeedsCleanup)
            {
                State = ManagerState.SyncCleanup;
            }
        }

        /// <summary>
        /// Clears the task's bit and read version without raising events or moving to cleanup.
        /// </summary>
        void ILinkSyncManagerInt.SyncTaskClose(ISyncTask syncTaskSender)
        {
            lock (this.SyncObject)
            {
                _entitiesNeedingSync &= ~syncTaskSender.Entity;
                _readVersions.Remove(syncTaskSender.Entity);
                AppLog.Output.WriteInformation($"Close - entities: {_entitiesNeedingSync}");
            }
        }

        void ILinkSyncManagerInt.SyncTaskReportError(ISyncTask syncTaskSender, Exception error)
        {
            // Unwraps wrappers, such as the AggregateException thrown when a task blocks on
            // .Result, so the remote error type can be matched.
            var realerror = error.GetBaseException();

            ((ILinkSyncManagerInt)this).SyncTaskClose(syncTaskSender);
            // The task has already been closed, so its entity is off the pending mask and this
            // path does not queue it again.
            if (realerror is RemoteAPIException)
            {
                var rem = (RemoteAPIException) realerror;

                foreach (var err in rem.ErrorEntries)
                {
                    // Codes are compared case-insensitively through ToUpper. Every code except
                    // BUCKETUPDATEDENIED, including unknown ones, hands a null token set to
                    // InitialisationComplete, which derives State again from the identity service.
                    // With several entries, this can run more than once.
                    switch (err.Code.ToUpper())
                    {
                        case "IDENTITYINVALID":
                        case "IDENTITYEXPIRED":
                        case "BUCKETACCESSDENIED":
                        case "BUCKETREADDENIED":
                        case "ACCESSDENIED":
                        case "TOKENINVALID":
                        case "TOKENEXPIRED":
                            ((ILinkSyncManagerInt)this).InitialisationComplete(null, null);
                            break;
                        case "BUCKETUPDATEDENIED":
                            break;
                        default:
                            ((ILinkSyncManagerInt)this).InitialisationComplete(null, null);
                            break;
                    }
                }

                AppLog.Output.WriteInformation(REST.FormatError(rem), "Remote Error");
            }
            else
            {
                AppLog.Output.WriteError("Sync Error", error);
                // Non-remote errors park the manager in SyncFail, where OnIdle only waits.
                // CheckStart moves it back to Initializing on the next settings change or
                // UpdateSyncEntities call, provided execution is allowed.
                State = ManagerState.SyncFail;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// All its callers in this class hold SyncObject. Failed and initializing states are reset
        /// to Initializing, so a retry starts from authentication, while other states keep their
        /// progress. The thread is woken in every allowed case, so the idle loop reacts at once.
        /// </summary>
        private void CheckStart()
        {
            if (CanExecute())
            {
                switch (State)
                {
                    case ManagerState.Initializing:
                    case ManagerState.InitializingFail:
                    case ManagerState.SyncFail:
                        State = ManagerState.Initializing;
                        break;
                    default:
                         break;
                }
                
                Thread_Wake();
            }
        }

        /// <summary>
        /// Sync runs only when enabled, with a non-empty URL, a bucket id and an identity that is
        /// not in NeedLogin or NoUser. NeedRefresh still passes, so initialisation can refresh the
        /// token.
        /// </summary>
        private bool CanExecute()
        {
            if (!_bEnableSync)
                return false;

            if (string.IsNullOrEmpty(this._remoteURL))
                return false;

            if (!_bucketID.HasValue)
                return false;
            
            if (this._linkerIdentityService.State == IdentityState.NeedLogin || this._linkerIdentityService.State == IdentityState.NoUser)
                return false;

            return true;
        }

        /// <summary>
        /// Reads the mask once, so bits set afterwards are picked up on a later pass. Each entity
        /// gets its own task: Tag|Folder queues a SyncTagTask and a SyncFolderTask.
        /// </summary>
        private void StartRequiredSyncTasks()
        {
            var sync = this.EntitiesNeedingSync;

            if ((sync & SyncEntity.Tag) != 0)
                this.Task_List.Push(new SyncTagTask(), false);

            if ((sync & SyncEntity.TagPage) != 0)
                this.Task_List.Push(new SyncTagPageTask(), false);

            if ((sync & SyncEntity.Folder) != 0)
                this.Task_List.Push(new SyncFolderTask(), false);

            if ((sync & SyncEntity.FolderPage) != 0)
                this.Task_List.Push(new SyncFolderPageTask(), false);

            if ((sync & SyncEntity.Link) != 0)
                this.Task_List.Push(new SyncLinkTask(), false);
        }

        private void UpdateSyncEntitiesFromVersion()
        {
            lock (this.SyncObject)
            {
                _entitiesNeedingSync |= _readVersions.GetSyncEntities();
            }
        }

        #endregion
    }
}
