using System;
using System.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// A coordinator thread that hands the queued tasks to the executor threads. Between
    /// rounds it calls OnIdle, which may queue more work, and sleeps for the time OnIdle returns
    /// or until it is woken (a push, a finished task or Thread_Wake).
    /// </summary>
    public class ThreadQueue<TTask, TExecutor> : ITaskManager, IDisposable
        where TTask : ITask
        where TExecutor : ExecutorPool<TTask>, new()
    {
        #region Constants
        /// <summary>
        /// The idle wait in milliseconds when a derived queue adds nothing of its own.
        /// </summary>
        private const int IdleWaitDefault = 50;
        /// <summary>
        /// How long Thread_Stop waits for the coordinator to end.
        /// </summary>
        private const int StopWaitMs = 10000;
        #endregion

        #region Fields
        private readonly object _objSync = new object();
        private readonly object _objThread = new object();
        private readonly AutoResetEvent _eventWake = new AutoResetEvent(false);
        private readonly TExecutor _executor = new TExecutor();
        private readonly TaskList<TTask> _taskList;
        private Thread _threadCoordinator;
        private bool _bStopRequested;
        private bool _bAutoStop;
        private bool _bDisposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the queue with its thread not yet started.
        /// </summary>
        public ThreadQueue()
        {
            _taskList = new TaskList<TTask>(Thread_Wake);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Lock for the derived queue's own state.
        /// </summary>
        protected object SyncObject
        {
            get { return _objSync; }
        }

        /// <summary>
        /// The executor threads.
        /// </summary>
        public TExecutor Executor
        {
            get { return _executor; }
        }

        /// <summary>
        /// The tasks waiting for an executor.
        /// </summary>
        protected TaskList<TTask> Task_List
        {
            get { return _taskList; }
        }

        /// <summary>
        /// Tasks waiting for an executor.
        /// </summary>
        public int TasksQueued
        {
            get { return _taskList.Count; }
        }

        /// <summary>
        /// When true the coordinator ends by itself once nothing is queued or running after an
        /// idle call; a later Thread_Start starts it again.
        /// </summary>
        public bool AutoStop
        {
            get { lock (_objThread) return _bAutoStop; }
            set { lock (_objThread) _bAutoStop = value; }
        }
        #endregion

        #region Thread control
        /// <summary>
        /// Starts the coordinator thread; does nothing when it runs already.
        /// </summary>
        protected void Thread_Start()
        {
            lock (_objThread)
            {
                if (_bDisposed || (_threadCoordinator != null && !_bStopRequested))
                    return;

                _bStopRequested = false;
                _threadCoordinator = new Thread(_CoordinatorLoop)
                {
                    IsBackground = true,
                    Name = "ThreadQueue " + GetType().Name
                };
                _threadCoordinator.Start();
            }
        }

        /// <summary>
        /// Ends the coordinator and waits for it to finish its round; queued tasks stay queued
        /// and running tasks run to their end.
        /// </summary>
        protected void Thread_Stop()
        {
            Thread threadStop;
            lock (_objThread)
            {
                threadStop = _threadCoordinator;
                if (threadStop == null)
                    return;
                _bStopRequested = true;
            }
            _eventWake.Set();
            if (threadStop != Thread.CurrentThread)
                threadStop.Join(StopWaitMs);
        }

        /// <summary>
        /// Wakes the coordinator for a new round now.
        /// </summary>
        protected void Thread_Wake()
        {
            _eventWake.Set();
        }

        /// <summary>
        /// True while the coordinator thread runs.
        /// </summary>
        public bool IsRunning()
        {
            lock (_objThread) return _threadCoordinator != null && !_bStopRequested;
        }
        #endregion

        #region Overridables
        /// <summary>
        /// Called on the coordinator thread when it starts.
        /// </summary>
        protected virtual void OnCallerStarting()
        {
        }

        /// <summary>
        /// Called on the coordinator thread each round after the queued tasks are handed out;
        /// returns how many milliseconds to sleep before the next round.
        /// </summary>
        protected virtual int OnIdle()
        {
            return IdleWaitDefault;
        }

        /// <summary>
        /// Called on the executor thread once a task has returned.
        /// </summary>
        protected virtual void OnTaskComplete(TTask task)
        {
        }

        /// <summary>
        /// Called on the coordinator thread as it ends; intended is false when it ended by an
        /// error.
        /// </summary>
        protected virtual void OnThreadStopped(bool bIntended)
        {
        }
        #endregion

        #region Private
        private void _CoordinatorLoop()
        {
            bool bIntended = false;
            try
            {
                OnCallerStarting();
                while (true)
                {
                    lock (_objThread)
                    {
                        if (_bStopRequested)
                        {
                            bIntended = true;
                            break;
                        }
                    }

                    _DispatchTasks();

                    int intWaitMs = OnIdle();
                    _DispatchTasks();

                    if (AutoStop && _taskList.Count == 0 && _executor.UsedThreads == 0)
                    {
                        bIntended = true;
                        break;
                    }

                    _eventWake.WaitOne(Math.Max(0, intWaitMs));
                }
            }
            catch (Exception)
            {
                // The round failed: the coordinator ends and reports an unintended stop.
                bIntended = false;
            }
            finally
            {
                lock (_objThread)
                {
                    if (_threadCoordinator == Thread.CurrentThread)
                    {
                        _threadCoordinator = null;
                        _bStopRequested = false;
                    }
                }
                OnThreadStopped(bIntended);
            }
        }

        private void _DispatchTasks()
        {
            while (_executor.AvailableThreads > 0)
            {
                TTask task;
                if (!_taskList.TryPop(out task))
                    return;
                if (!_executor.TryExecute(task, this, _TaskComplete))
                {
                    _taskList.Push(task, true);
                    return;
                }
            }
        }

        private void _TaskComplete(TTask task)
        {
            OnTaskComplete(task);
            _eventWake.Set();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Stops the coordinator, drops the queued tasks and abandons the running ones.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the queue; derived queues release their own parts and call the base.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (_bDisposed)
                return;
            if (bDisposing)
            {
                Thread_Stop();
                lock (_objThread) _bDisposed = true;
                _taskList.Clear();
                _executor.AbandonAll();
            }
            _bDisposed = true;
        }
        #endregion
    }
}
