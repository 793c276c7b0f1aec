namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>
    /// A job run by a Background processor. The processor creates the action with its
    /// parameterless constructor, initialises it and then executes it on its worker thread.
    /// </summary>
    public interface IAsynAction<TParam, TResult>
    {
        /// <summary>
        /// Readies the job for monitoring (status template) before it executes.
        /// </summary>
        void Initialise(Monitor<TParam, TResult> monitor);

        /// <summary>
        /// Does the work; the result is set on the monitor.
        /// </summary>
        void Execute(Monitor<TParam, TResult> monitor);

        /// <summary>
        /// Called instead of Execute when the job is dropped before it ran.
        /// </summary>
        void Abandon();
    }
}
