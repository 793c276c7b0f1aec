/*
 * Runs a background coordinator that keeps local link storage in step with a remote service, using
 * one queued task per entity kind. The thread queue calls OnIdle again and again. Each call checks
 * the connection and settings, then moves a state machine through Initializing, SyncPending,
 * SyncCleanup and Synchronised, pushing an InitializeTask, per-entity sync tasks or a CleanupTask
 * onto the task list. Tasks report back through the ILinkSyncManagerInt members, which clear or
 * re-set bits in the active entity mask and choose the next state. Property setters and
 * UpdateSyncEntities record requested entities under SyncObject and call CheckStart to wake the
 * thread.
 */
using Linker.Engine.AsyncOperation.OnlineSync.Common;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Events;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks;
using Linker.Engine.AsyncOperation.OnlineSync.Tasks.Passive;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Services;
using Linker.Online;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.Query;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Sync;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.REST.Client.Errors.Shared;
using WelmeLio.Core.REST.Client.Helper;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine.Helper;
using System;
using System.IO;
using System.Threading;

namespace Linker.Engine.AsyncOperation.OnlineSync
{
    /// <summary>
    /// Implements both the public control interface and the internal callbacks that sync tasks use
    /// to report progress; the tasks run on an ExecutorPool.
    /// </summary>
    public class LinkSyncManagerPassive : ThreadQueue<ISyncTask, ExecutorPool<ISyncTask>>,  ILinkSyncManagerV2Int, ILinkSyncManagerInt
    {
        //Instance
        private readonly ILinkerIdentityService _linkerIdentityService;
        private readonly ITrafficMonitorService _trafficMonitor;
        private readonly IWebLynxStorage _linkerStorage;
        /// <summary>
        /// Read versions are kept per entity; an entry is removed when that entity's push completes
        /// or its task closes, and any entries left at cleanup turn back into entities to sync.
        /// </summary>
        private readonly ReadVersionCollection _readVersions = new ReadVersionCollection();

        //Parameters
        private string _remoteURL = string.Empty;
        private string _strRootDirectory;
        private string _bucketPath = string.Empty;
        /// <summary>
        /// Entities requested by callers but not yet handed to tasks; StartRequiredSyncTasks moves
        /// them into _entitiesActiveSync and resets this mask to None.
        /// </summary>
        private SyncEntity _entitiesRequestSync;
        /// <summary>
        /// Entities whose tasks have started or need another pass; a bit clears only on a completed
        /// push or a closed task, and the mask reaching None after a finished task triggers
        /// cleanup.
        /// </summary>
        private SyncEntity _entitiesActiveSync;
        /// <summary>
        /// InitialisationComplete writes this field directly rather than through the State setter,
        /// so its transitions raise no StateChanged event.
        /// </summary>
        private ManagerState _managerState;
        private bool _bEnableSync;
        private Guid? _bucketID;
        private Bucket _bucketCurrent;


        //Events
        private event EventHandler _eventStateChanged;
        private event SyncEntitiesEventDelegate _eventEntitiesSynced;

        //Constructor
        internal LinkSyncManagerPassive(LinkerDocument linkerDocument, string strRootDirectory)
        {
            // Both services are resolved once here and kept for the manager's lifetime.
            _linkerIdentityService = ZoneApplication.Current.Services.Locate<ILinkerIdentityService>();
            _trafficMonitor = ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();
            // LinkStorageOpen opens sync connections on this clone, not on the document's own
            // storage object.
            _linkerStorage = linkerDocument.LinkerStorage.Clone();
            _strRootDirectory = strRootDirectory;

            // At least four workers, more on larger machines: 8 processors give 8 threads, 2 give
            // 4. Lowest priority keeps sync work behind other threads.
            Executor.RequiredThreads = Math.Max(4, Environment.ProcessorCount);
            Executor.ThreadPriority = ThreadPriority.Lowest;
        }

        //Object Dispose
        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);

        }

        #region Parameters
        //Public Parameters
        public bool SynchronizationEnabled
        {
            get { lock (SyncObject) return _bEnableSync;
            }
            set
            {
                lock (SyncObject)
                {
                    if (!object.Equals(_bEnableSync, value))
                    {
                        _bEnableSync = value;
                        // Enabling sync requests every entity. Disabling clears the requests but
                        // leaves _entitiesActiveSync as it is, and CanStart then fails, so
                        // CheckStart does nothing.
                        _entitiesRequestSync = _bEnableSync ? SyncEntity.All : SyncEntity.None;
                        CheckStart();
                    }
                }
            }
        }
        public string RemoteUrl
        {
            get { lock (SyncObject) return _remoteURL;
            }
            set
            {
                lock (SyncObject)
                {
                    if (!string.Equals(_remoteURL, value))
                    {
                        _remoteURL = value;
                        // A new server address marks all entities for a full resync.
                        _entitiesRequestSync = SyncEntity.All;
                        CheckStart();
                    }
                }
            }
        }
        public string RefreshToken { get { return _linkerIdentityService.Token.Refresh; } }
        public Guid? BucketID
        {
            get { lock (SyncObject) return _bucketID;
            }
            set
            {
                lock (SyncObject)
                {
                    if (!object.Equals(_bucketID, value))
                    {
                        _bucketID = value;
                        // A bucket change drops pending requests and the cached bucket; all
                        // entities are requested again only when InitialisationComplete sees an
                        // authenticated identity for the new bucket.
                        _entitiesRequestSync = SyncEntity.None;
                        _bucketCurrent = null;
                        UpdateBucketPath();
                        CheckStart();
                    }
                }
            }
        }
        public Bucket BucketCurrent { get { lock (SyncObject) return _bucketCurrent; } }
        public string BucketPath { get { lock (SyncObject) return _bucketPath; } }
        public ManagerState State
        {
            get { lock (SyncObject) return _managerState;
            }
            private set
            {
                // The change test runs under the lock and the handler runs after it is released,
                // unless the caller already holds SyncObject, as the setters that call CheckStart
                // do.
                bool changed = false;
                lock (SyncObject)
                {
                    if (_managerState != value)
                    {
                        _managerState = value;
                        changed = true;
                    }
                }
                if (changed)
                    OnStateChanged();
            }
        }

        //Private Parameters
        string ILinkSyncManagerInt.IdentityToken { get { return _linkerIdentityService.IdentityToken; } }
        ReadVersionCollection ILinkSyncManagerInt.ReadVersions { get { return _readVersions; } }
        /// <summary>
        /// Counts queued tasks plus busy executor threads; OnIdle waits while this is above zero,
        /// so a new round never overlaps the previous one.
        /// </summary>
        private int ActiveSyncs { get { return TasksQueued + Executor.UsedThreads; } }
        /// <summary>
        /// Requested entities and entities still active from an unfinished pass both count as
        /// needing sync.
        /// </summary>
        private SyncEntity EntitiesNeedingSync { get { lock (SyncObject) return _entitiesActiveSync | _entitiesRequestSync; } }
        #endregion

        #region Control Methods
        public void StartService(bool start)
        {
            if (start)
            {
                // The thread starts before CheckStart, so the wake call in CheckStart reaches a
                // running thread.
                Thread_Start();
                CheckStart();
            }
            else
            {
                Thread_Stop();
                // Set after the thread stops; a later CheckStart moves Stopped back to
                // Initializing.
                State = ManagerState.Stopped;
            }
        }
        public void WakeService()
        {
            CheckStart();
        }
        public void UpdateSyncEntities(SyncEntity syncEntity)
        {
            lock (SyncObject)
            {
                _entitiesRequestSync |= syncEntity;
                CheckStart();
            }
        }
        public bool IsActive()
        {
            switch (State)
            {
                case ManagerState.SyncPending:
                case ManagerState.SyncCleanup:
                case ManagerState.Synchronised:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The order of checks matters: a disabled manager, a missing URL or a running
        /// initialisation never needs the user, even when the bucket or identity is also missing.
        /// </summary>
        public bool NeedInteraction()
        {
            lock (SyncObject)
            {
                if (!_bEnableSync)
                    return false;

                if (string.IsNullOrEmpty(_remoteURL))
                    return false;

                if (_managerState == ManagerState.Initializing)
                    return false;

                if (!_bucketID.HasValue)
                    return true;

                if (_managerState == ManagerState.InitializingFail)
                    return true;

                if (_linkerIdentityService.State == IdentityState.NeedLogin || _linkerIdentityService.State == IdentityState.NoUser)
                    return true;
            }
            return false;
        }
        #endregion


        #region Events
        public event EventHandler StateChanged
        {
            add { lock (SyncObject) _eventStateChanged += value; }
            remove { lock (SyncObject) _eventStateChanged -= value; }
        }
        protected internal virtual void OnStateChanged()
        {
            EventHandler eventHandler;
            lock (SyncObject) eventHandler = _eventStateChanged;
            eventHandler?.Invoke(this, EventArgs.Empty);
        }
        public event SyncEntitiesEventDelegate EntitiesSynced
        {
            add { lock (SyncObject) _eventEntitiesSynced += value; }
            remove { lock (SyncObject) _eventEntitiesSynced -= value; }
        }
        protected internal virtual void OnEntitiesSynced(SyncEntity syncEntity)
        {
            if (syncEntity == SyncEntity.None)
                return;

            SyncEntitiesEventDelegate eventHandler;
            lock (SyncObject) eventHandler = _eventEntitiesSynced;
            eventHandler?.Invoke(this, new SyncEntitiesEventArgs(syncEntity));
        }
        #endregion

        #region Thread
        protected override void OnCallerStarting()
        {
            base.OnCallerStarting();
        }
        protected override int OnIdle()
        {
            // Read before the other checks; one value is used for the whole pass.
            int activeSyncsLocal = ActiveSyncs;
            int timeoutNext = 500;

            //Check for connection
            if (!TrafficMonitorHelper.HaveConnection(_trafficMonitor, true))
            {
                // Without a connection, pending tasks are dropped and the check is retried after
                // 1000. The active entity bits stay set, so those entities are started again once
                // SyncPending runs.
                Task_List.Clear();
                return 1000;
            }

            //Check state
            if (!CanExecute())
                return base.OnIdle();

            //Check for active syncs
            if (activeSyncsLocal > 0)
                return timeoutNext;

            try
            {
                //Coordinator
                switch (State)
                {
                    case ManagerState.Initializing:
                        // The state stays Initializing until InitialisationComplete changes it;
                        // while the task is queued or running, ActiveSyncs blocks a second push.
                        Task_List.Push(new InitializeTask(), true);
                        break;

                    case ManagerState.InitializingFail:
                        // Only a CheckStart call, for example from a setter or WakeService, moves
                        // the manager out of InitializingFail.
                        timeoutNext = 5000;
                        break;

                    case ManagerState.SyncPending:
                        // Once the tasks finish, SyncTaskFinished moves the state to SyncCleanup;
                        // if nothing is needed, the manager counts as synchronised.
                        if (EntitiesNeedingSync != SyncEntity.None)
                            StartRequiredSyncTasks();
                        else State = ManagerState.Synchronised;
                        break;

                    case ManagerState.SyncCleanup:
                        // After queuing cleanup, entities that still hold read versions are put
                        // back into the active mask, so they get another SyncPending round instead
                        // of Synchronised.
                        Task_List.Push(new CleanupTask(), false);
                        UpdateSyncEntitiesFromVersion();
                        if (EntitiesNeedingSync != SyncEntity.None)
                            State = ManagerState.SyncPending;
                        else State = ManagerState.Synchronised;
                        break;

                    case ManagerState.Synchronised:
                        // Polls every 5000 for entities requested through UpdateSyncEntities or
                        // the setters.
                        if (EntitiesNeedingSync != SyncEntity.None)
                            State = ManagerState.SyncPending;
                        else timeoutNext = 5000;
                        break;

                    case ManagerState.SyncFail:
                        // CanExecute is asked again because settings may change after the check
                        // above; either way, the next attempt waits 5000.
                        if (CanExecute())
                            State = ManagerState.Initializing;
                        timeoutNext = 5000;
                        break;

                    case ManagerState.Stopped:
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and the normal timeout is returned, so the loop keeps running.
                AppLog.Output.WriteError("Back ground check", "Sync Manager", e);
            }
            return timeoutNext;
        }
        protected override void OnThreadStopped(bool bIntended)
        {
            base.OnThreadStopped(bIntended);
        }
        #endregion


        #region ILinkSyncManagerInt
        /// <summary>
        /// Receives the tokens and bucket from initialisation, or two nulls from error handling.
        /// The identity state is read after the new token set is stored, so it reflects those
        /// tokens.
        /// </summary>
        void ILinkSyncManagerInt.InitialisationComplete(TokenSet tokenSet, Bucket bucket)
        {
            lock (SyncObject)
            {
                _bucketCurrent = bucket;
                _linkerIdentityService.Token = tokenSet;
                if (_bucketCurrent != null)
                {
                    switch (_linkerIdentityService.State)
                    {
                        case IdentityState.Authenticated:
                            // Authenticated with a bucket: every entity is requested and tasks
                            // start on the next idle pass.
                            _managerState = ManagerState.SyncPending;
                            _entitiesRequestSync = SyncEntity.All;
                            break;
                        case IdentityState.NeedRefresh:
                            // Needs refresh: stays in Initializing, so OnIdle queues another
                            // InitializeTask.
                            _managerState = ManagerState.Initializing;
                            break;
                        case IdentityState.NeedLogin:
                        case IdentityState.NoUser:
                            _managerState = ManagerState.InitializingFail;
                            break;
                    }
                }
                else _managerState = ManagerState.InitializingFail;
            }
        }
        IWebLynxSync ILinkSyncManagerInt.LinkStorageOpen()
        {
            return _linkerStorage.CreateSync();
        }
        void ILinkSyncManagerInt.SyncTaskFinished(ISyncTask syncTaskSender, bool pullComplete, bool pushComplete)
        {
            bool allComplete = false;
            lock (SyncObject)
            {
                if (pushComplete)
                {
                    // A completed push releases the entity and its read version; otherwise the bit
                    // is set again so the entity stays active for another pass.
                    _entitiesActiveSync &= ~syncTaskSender.Entity;
                    _readVersions.Remove(syncTaskSender.Entity);
                }
                else
                    _entitiesActiveSync |= syncTaskSender.Entity;

                // Cleanup is triggered only by the call that leaves no entity active.
                allComplete = _entitiesActiveSync == SyncEntity.None;

                AppLog.Output.WriteInformation(string.Format("Complete - entities: {0}", _entitiesActiveSync), "Sync Manager");
            }
            // Raised outside the lock, so a handler may wait on a thread that takes SyncObject.
            if (pullComplete)
                OnEntitiesSynced(syncTaskSender.Entity);
            if (allComplete)
                State = ManagerState.SyncCleanup;

            if (pullComplete)
                TrafficMonitorHelper.LogStatus(_trafficMonitor, ResponseStatus.Ok);
        }
        /// <summary>
        /// Releases the entity without raising events or changing state, so closing the last active
        /// entity here does not trigger cleanup.
        /// </summary>
        void ILinkSyncManagerInt.SyncTaskClose(ISyncTask syncTaskSender)
        {
            lock (SyncObject)
            {
                _entitiesActiveSync &= ~syncTaskSender.Entity;
                _readVersions.Remove(syncTaskSender.Entity);
                AppLog.Output.WriteInformation(string.Format("Close - entities: {0}", _entitiesActiveSync), "Sync Manager");
            }
        }
        void ILinkSyncManagerInt.SyncTaskReportError(ISyncTask syncTaskSender, Exception error)
        {
            // GetBaseException unwraps wrapper exceptions, so a remote API error inside them still
            // reaches the code-based handling below.
            var myError = error.GetBaseException();

            ((ILinkSyncManagerInt)this).SyncTaskClose(syncTaskSender);

            if (myError is RemoteAPIException)
            {

                var remoteAPI = myError as RemoteAPIException;

                // Entries are handled in order and each may overwrite the state left by the one
                // before; for example, TOKENEXPIRED followed by ACCESSDENIED ends in
                // InitializingFail.
                foreach (var ee in remoteAPI.ErrorEntries)
                {
                    switch (ee.Code.ToUpper())
                    {
                        case "TOKENEXPIRED":
                        case "IDENTITYINVALID":
                        case "IDENTITYEXPIRED":
                            // Expired tokens or identity send the manager back through
                            // initialisation to obtain fresh ones.
                            State = ManagerState.Initializing;
                            break;

                        case "BUCKETUPDATEDENIED":
                            // Ignored: the entity is already closed and the state does not change.
                            break;

                        case "ACCESSDENIED":
                        case "TOKENINVALID":
                        case "BUCKETDOESNOTEXIST":
                        case "BUCKETACCESSDENIED":
                        case "BUCKETREADDENIED":
                        // Any other code is treated like an init failure: a null bucket puts the
                        // manager in InitializingFail, and a null token set is passed to the
                        // identity service, which leaves the sign-in as it is.
                        default:
                            ((ILinkSyncManagerInt)this).InitialisationComplete(null, null);
                            break;
                    }

                }
                AppLog.Output.WriteInformation(ErrorFormatter.FormatError(remoteAPI), "Remote Error", "Sync Manager");

            }
            else
            {
                AppLog.Output.WriteError("Sync Error", "Sync Manager", error);
                // Any other error moves the manager to SyncFail; OnIdle then retries
                // initialisation after 5000 while CanExecute holds.
                State = ManagerState.SyncFail;
                TrafficMonitorHelper.LogError(_trafficMonitor, error);
            }



        }
        #endregion

        #region Private Functions


        /// <summary>
        /// Resets only the stopped and failed states, and Initializing itself, to Initializing; a
        /// running sync keeps its state and is just woken.
        /// </summary>
        private void CheckStart()
        {
            if (CanStart())
            {
                switch (State)
                {
                    case ManagerState.Stopped:
                    case ManagerState.Initializing:
                    case ManagerState.InitializingFail:
                    case ManagerState.SyncFail:
                        State = ManagerState.Initializing;
                        break;
                }
                Thread_Wake();
            }
        }
        private bool CanStart()
        {
            lock (SyncObject)
            {
                if (!_bEnableSync)
                    return false;

                if (string.IsNullOrEmpty(_remoteURL))
                    return false;

                if (!_bucketID.HasValue)
                    return false;

                if (_linkerIdentityService.State == IdentityState.NeedLogin || _linkerIdentityService.State == IdentityState.NoUser)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Same checks as CanStart, plus a Stopped manager is rejected, so a stopped manager can
        /// still be restarted by CheckStart but does no work in OnIdle.
        /// </summary>
        private bool CanExecute()
        {
            lock (SyncObject)
            {
                if (!_bEnableSync)
                    return false;

                if (_managerState == ManagerState.Stopped)
                    return false;

                if (string.IsNullOrEmpty(_remoteURL))
                    return false;

                if (!_bucketID.HasValue)
                    return false;

                if (_linkerIdentityService.State == IdentityState.NeedLogin || _linkerIdentityService.State == IdentityState.NoUser)
                    return false;
            }
            return true;
        }
        private void StartRequiredSyncTasks()
        {
            SyncEntity initSyncEntities;
            lock (SyncObject)
            {
                // A snapshot is taken under the lock and the tasks are pushed outside it. Entities
                // left active by an unfinished pass start again alongside new requests: an active
                // Link plus requested Tag and Folder give three tasks.
                initSyncEntities = _entitiesActiveSync | _entitiesRequestSync;
                _entitiesActiveSync = initSyncEntities;
                _entitiesRequestSync = SyncEntity.None;
            }


            if ((initSyncEntities & SyncEntity.Tag) != 0)
                Task_List.Push(new SyncTagTask(), false);

            if ((initSyncEntities & SyncEntity.TagPage) != 0)
                Task_List.Push(new SyncTagPageTask(), false);

            if ((initSyncEntities & SyncEntity.Folder) != 0)
                Task_List.Push(new SyncFolderTask(), false);

            if ((initSyncEntities & SyncEntity.FolderPage) != 0)
                Task_List.Push(new SyncFolderPageTask(), false);

            if ((initSyncEntities & SyncEntity.Link) != 0)
                Task_List.Push(new SyncLinkTask(), false);

            if ((initSyncEntities & SyncEntity.LinkNote) != 0)
                Task_List.Push(new SyncLinkNoteTask(), false);

        }
        private void UpdateSyncEntitiesFromVersion()
        {
            lock (SyncObject)
                _entitiesActiveSync |= _readVersions.GetSyncEntities();
        }
        private void UpdateBucketPath()
        {
            if (!_bucketID.HasValue)
            {
                // With no bucket the path is null, not empty.
                _bucketPath = null;
                return;
            }
            // The path is the root directory joined with the bucket GUID's default string form.
            _bucketPath = Path.Combine(_strRootDirectory, _bucketID.ToString());
        }
        #endregion
    }
}
