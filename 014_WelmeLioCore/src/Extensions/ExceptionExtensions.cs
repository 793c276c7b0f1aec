using System;

namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Helpers for exceptions
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The innermost exception: the one that caused the chain (the exception itself when it
        /// wraps none)
        /// </summary>
        public static Exception GetInnerException(this Exception exError)
        {
            while (exError?.InnerException != null)
                exError = exError.InnerException;
            return exError;
        }
    }
}
