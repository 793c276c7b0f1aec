using System;
using System.Collections.Generic;
using System.Threading;

namespace WelmeLio.Core.Architecture.Threading.Executor
{
    /// <summary>
    /// The executor threads of a ThreadQueue: at most RequiredThreads tasks run at once, each on
    /// its own thread at ThreadPriority.
    /// </summary>
    public class ExecutorPool<TTask> where TTask : ITask
    {
        #region Fields
        private readonly object _objSync = new object();
        private readonly List<ExecutorThread> _lstRunning = new List<ExecutorThread>();
        private int _intRequiredThreads = 1;
        private ThreadPriority _threadPriority = ThreadPriority.Normal;
        #endregion

        #region Properties
        /// <summary>
        /// The most tasks that run at once (at least one).
        /// </summary>
        public int RequiredThreads
        {
            get { lock (_objSync) return _intRequiredThreads; }
            set { lock (_objSync) _intRequiredThreads = Math.Max(1, value); }
        }

        /// <summary>
        /// Priority of the threads started from now on.
        /// </summary>
        public ThreadPriority ThreadPriority
        {
            get { lock (_objSync) return _threadPriority; }
            set { lock (_objSync) _threadPriority = value; }
        }

        /// <summary>
        /// Threads running a task.
        /// </summary>
        public int UsedThreads
        {
            get { lock (_objSync) return _lstRunning.Count; }
        }

        /// <summary>
        /// Threads running now (as UsedThreads)
        /// </summary>
        public int Count
        {
            get { return UsedThreads; }
        }

        /// <summary>
        /// The running thread at a position, in the order the threads started
        /// </summary>
        public ExecutorThread this[int intIndex]
        {
            get { lock (_objSync) return _lstRunning[intIndex]; }
        }

        /// <summary>
        /// Threads that may still be started.
        /// </summary>
        public int AvailableThreads
        {
            get { lock (_objSync) return Math.Max(0, _intRequiredThreads - _lstRunning.Count); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Share of the threads in use, 0 to 1 (e.g. 3 of 4 gives 0.75).
        /// </summary>
        public decimal PercentUsedThreads()
        {
            lock (_objSync) return (decimal)_lstRunning.Count / _intRequiredThreads;
        }

        /// <summary>
        /// Starts the task on a new thread when one is available; actComplete runs on that
        /// thread once the task returns or throws.
        /// </summary>
        internal bool TryExecute(TTask task, ITaskManager tmManager, Action<TTask> actComplete)
        {
            ExecutorThread executor;
            lock (_objSync)
            {
                if (_lstRunning.Count >= _intRequiredThreads)
                    return false;
                executor = new ExecutorThread(task);
                _lstRunning.Add(executor);
            }

            Thread thread = new Thread(() =>
            {
                try
                {
                    task.Execute(tmManager, executor);
                }
                catch (Exception)
                {
                    // A failing task ends only itself; the queue carries on with the next one.
                }
                finally
                {
                    lock (_objSync) _lstRunning.Remove(executor);
                    actComplete?.Invoke(task);
                }
            })
            {
                IsBackground = true,
                Priority = ThreadPriority,
                Name = "Executor " + typeof(TTask).Name
            };
            thread.Start();
            return true;
        }

        /// <summary>
        /// Abandons the running tasks that are still executing.
        /// </summary>
        internal void AbandonAll()
        {
            List<ExecutorThread> lstRunning;
            lock (_objSync) lstRunning = new List<ExecutorThread>(_lstRunning);
            foreach (ExecutorThread executor in lstRunning)
            {
                if (executor.CurrentTask.IsExecuting())
                    executor.CurrentTask.Abandon();
            }
        }
        #endregion

        /// <summary>
        /// The executor a task runs on.
        /// </summary>
        public class ExecutorThread : ITaskExecutor
        {
            internal ExecutorThread(TTask task)
            {
                CurrentTask = task;
            }

            /// <summary>
            /// The task the thread runs
            /// </summary>
            public TTask CurrentTask { get; }
        }
    }
}
