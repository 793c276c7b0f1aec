namespace Linker.Engine.AsyncOperation.OnlineSync.Constant
{
    /// <summary>
    /// Storage capacities
    /// </summary>
    public static class Capacities
    {
        /// <summary>
        /// The Maximum number of changes to track before performing a complete storage synchronisation
        /// </summary>
        public const int MaximumChanges = 500;

        /// <summary>
        /// Default cache buffer size  (32 KB)
        /// </summary>
        public const int CacheBufferSize = 32768;
    }
}
