namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Tracker of a job with a typed result.
    /// </summary>
    public interface ITracker<TResult> : ITracker
    {
        /// <summary>
        /// The typed result the job set.
        /// </summary>
        new TResult Result { get; }
    }
}
