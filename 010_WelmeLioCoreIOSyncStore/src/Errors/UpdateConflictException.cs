using System;

namespace WelmeLio.Core.IO.SyncStore.Errors
{
    /// <summary>
    /// Standard error used by the system to notify of an update conflict.
    /// </summary>
    #pragma warning disable CA1032
    public class UpdateConflictException : ApplicationException
    {
        /// <summary>
        /// Constructor that mirrors standard ApplicationException exception
        /// </summary>
        public UpdateConflictException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor that mirrors standard ApplicationException exception
        /// </summary>
        public UpdateConflictException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
