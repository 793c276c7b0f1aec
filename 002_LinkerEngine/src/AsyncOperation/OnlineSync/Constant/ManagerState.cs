namespace Linker.Engine.AsyncOperation.OnlineSync.Constant
{
    /// <summary>
    /// Synchronisation manager state enum.
    /// </summary>
    public enum ManagerState
    {
        /// <summary>
        /// Stopped!
        /// </summary>
        Stopped,
        /// <summary>
        /// Intializing
        /// </summary>
        Initializing,
        /// <summary>
        /// Initialization failed
        /// </summary>
        InitializingFail,
        /// <summary>
        /// Synchronization scheduled
        /// </summary>
        SyncPending,
        /// <summary>
        /// Synchronization Cleanup
        /// </summary>
        SyncCleanup,
        /// <summary>
        /// Synchronisation done
        /// </summary>
        Synchronised,
        /// <summary>
        /// Synchronisation error
        /// </summary>
        SyncFail
    }
}
