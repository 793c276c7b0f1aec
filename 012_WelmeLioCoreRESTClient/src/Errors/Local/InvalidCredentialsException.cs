using System;

namespace WelmeLio.Core.REST.Client.Errors.Local
{
    /// <summary>
    /// Exception that will be thrown when the supplied credentials
    /// are invalid.
    /// </summary>
    [Serializable]
    public class InvalidCredentialsException : WelmeLio.Core.REST.Client.Errors.Shared.RESTAPIException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public InvalidCredentialsException(string errorMessage) : base(errorMessage)
        {
        }
          
        /// <summary>
        /// Constructor.
        /// </summary>
        public InvalidCredentialsException(Exception ex) : base(ex)
        {
        }
    }
}
