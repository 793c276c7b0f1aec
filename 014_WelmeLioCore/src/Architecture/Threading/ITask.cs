namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// A unit of work queued on a ThreadQueue and run by one of its executor threads.
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// True while the task holds work in progress that Abandon would release.
        /// </summary>
        bool IsExecuting();

        /// <summary>
        /// Runs the task on an executor thread; the manager is the queue that ran it.
        /// </summary>
        void Execute(ITaskManager tmManager, ITaskExecutor teExecutor);

        /// <summary>
        /// Releases the work in progress when the queue shuts down.
        /// </summary>
        void Abandon();
    }
}
