using System;

namespace WelmeLio.Core.REST.Client.Errors.Shared
{
    /// <summary>
    /// Base exception for REST exceptions.
    /// </summary>
    [Serializable]
    public abstract class RESTAPIException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        protected RESTAPIException(string errorMessage)
            : base(errorMessage)
        {
        }            
        
        /// <summary>
        /// Constructor.
        /// </summary>
        protected RESTAPIException(string errorMessage, Exception ex)
            : base(errorMessage, ex)
        {
        }        
        
        /// <summary>
        /// Constructor.
        /// </summary>
        protected RESTAPIException(Exception ex)
            : base(ex.Message, ex)
        {
        }
    }
}
