namespace WelmeLio.Core.Architecture.AsyncWorker.ActionState
{
    /// <summary>
    /// Where a background job stands
    /// </summary>
    public enum Status
    {
        /// <summary>Queued, not yet running</summary>
        Waiting,
        /// <summary>Running</summary>
        Running,
        /// <summary>Finished with its result</summary>
        Completed,
        /// <summary>Ended by an error</summary>
        Failed,
        /// <summary>Cancelled before it finished</summary>
        Cancelled
    }
}
