using System;

namespace WelmeLio.Core.IO.SyncStore.Errors
{
    /// <summary>
    /// This exception is used to help identify data that is corrupt but has passed checksums
    /// or has been stored incorrectly.
    /// </summary>
    #pragma warning disable CA1032
    public class DataCorruptException : ApplicationException
    {
        /// <summary>
        /// Constructor that mirrors standard ApplicationException exception
        /// </summary>
        public DataCorruptException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor that mirrors standard ApplicationException exception
        /// </summary>
        public DataCorruptException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
