using System;
using System.Collections.Generic;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Specific;

namespace WelmeLio.Core.Architecture
{
    /// <summary>
    /// A background processor: one worker thread that runs the jobs started on it one after
    /// the other, in start order. Each job's completion callback is posted to the
    /// SynchronizationContext of the thread that started it, or, when that thread had none, to
    /// the one of the thread that created the processor (the window's thread); it runs on the
    /// worker thread only when neither had one.
    /// </summary>
    public class Background : IDisposable
    {
        #region Fields
        private static readonly object _objStaticSync = new object();
        private static Background _backMessenger;

        private readonly object _objSync = new object();
        private readonly Queue<Action> _queueJobs = new Queue<Action>();
        private readonly List<IMonitor> _lstActive = new List<IMonitor>();
        private readonly Thread _threadWorker;
        private readonly SynchronizationContext _syncContextOwner = SynchronizationContext.Current;
        private bool _bDisposed;
        private int _intRunning;
        #endregion

        #region Constructors
        private Background(ThreadPriority threadPriority)
        {
            _threadWorker = new Thread(_WorkerLoop)
            {
                IsBackground = true,
                Priority = threadPriority,
                Name = "Background Processor"
            };
            _threadWorker.Start();
        }

        /// <summary>
        /// Creates a processor of the caller's own at normal priority; the caller disposes it.
        /// </summary>
        public static Background CreatePrivate()
        {
            return new Background(ThreadPriority.Normal);
        }

        /// <summary>
        /// Creates a processor of the caller's own whose worker runs at the given priority.
        /// </summary>
        public static Background CreatePrivate(ThreadPriority threadPriority)
        {
            return new Background(threadPriority);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The shared processor for jobs that belong to no document.
        /// </summary>
        public static Background Messenger
        {
            get
            {
                lock (_objStaticSync)
                {
                    if (_backMessenger == null)
                        _backMessenger = new Background(ThreadPriority.Normal);
                    return _backMessenger;
                }
            }
        }

        /// <summary>
        /// Jobs queued or running.
        /// </summary>
        public int TaskCount
        {
            get { lock (_objSync) return _queueJobs.Count + _intRunning; }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised on the worker thread as a job begins to run.
        /// </summary>
        public event Action<Background, TaskEventEventArgs> TaskStarting;

        /// <summary>
        /// Raised on the worker thread once a job has finished, failed or been dropped, before
        /// its completion callback.
        /// </summary>
        public event Action<Background, TaskEventEventArgs> TaskComplete;
        #endregion

        #region Methods
        /// <summary>
        /// Queues a job: a new TAction is created, initialised and executed with a monitor that
        /// holds the parameter. The monitor is returned as the job's tracker and is handed to
        /// actComplete once the job has finished, failed or been dropped.
        /// </summary>
        public ITracker<TResult> Start<TAction, TParam, TResult>(TParam tParam, Action<ITracker<TResult>> actComplete = null)
            where TAction : IAsynAction<TParam, TResult>, new()
        {
            Monitor<TParam, TResult> monitor = new Monitor<TParam, TResult>(tParam);
            SynchronizationContext syncContext = SynchronizationContext.Current ?? _syncContextOwner;

            lock (_objSync)
            {
                if (_bDisposed)
                    throw new ObjectDisposedException(nameof(Background));

                _lstActive.Add(monitor);
                _queueJobs.Enqueue(() => _RunJob<TAction, TParam, TResult>(monitor, actComplete, syncContext));
                Monitor.Pulse(_objSync);
            }
            return monitor;
        }

        /// <summary>
        /// Queues a job that takes no parameter and gives no result.
        /// </summary>
        public ITracker<Reply> Start<TAction>(Action<ITracker<Reply>> actComplete = null)
            where TAction : IAsynAction<Message, Reply>, new()
        {
            return Start<TAction, Message, Reply>(new Message(), actComplete);
        }

        /// <summary>
        /// Cancels every queued and running job and ends the worker once the running job
        /// returns; queued jobs are abandoned.
        /// </summary>
        public void Dispose()
        {
            lock (_objSync)
            {
                if (_bDisposed)
                    return;
                _bDisposed = true;
                foreach (ITracker tracker in _lstActive)
                    tracker.Cancel();
                Monitor.Pulse(_objSync);
            }
            lock (_objStaticSync)
            {
                if (ReferenceEquals(_backMessenger, this))
                    _backMessenger = null;
            }
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private
        private void _WorkerLoop()
        {
            while (true)
            {
                Action actJob;
                lock (_objSync)
                {
                    while (_queueJobs.Count == 0 && !_bDisposed)
                        Monitor.Wait(_objSync);
                    if (_queueJobs.Count == 0)
                        return;
                    actJob = _queueJobs.Dequeue();
                    _intRunning++;
                }
                try
                {
                    actJob();
                }
                finally
                {
                    lock (_objSync) _intRunning--;
                }
            }
        }

        private void _RunJob<TAction, TParam, TResult>(Monitor<TParam, TResult> monitor, Action<ITracker<TResult>> actComplete, SynchronizationContext syncContext)
            where TAction : IAsynAction<TParam, TResult>, new()
        {
            Exception expError = null;
            monitor.Begin();
            TaskStarting?.Invoke(this, new TaskEventEventArgs(monitor));
            try
            {
                TAction action = new TAction();
                if (monitor.Cancelled)
                {
                    action.Abandon();
                }
                else
                {
                    action.Initialise(monitor);
                    action.Execute(monitor);
                }
            }
            catch (Exception expJob)
            {
                expError = expJob;
            }

            monitor.Complete(expError);
            lock (_objSync) _lstActive.Remove(monitor);
            TaskComplete?.Invoke(this, new TaskEventEventArgs(monitor));

            if (actComplete == null)
                return;
            if (syncContext != null)
                syncContext.Post(_ => actComplete(monitor), null);
            else
                actComplete(monitor);
        }
        #endregion
    }
}
