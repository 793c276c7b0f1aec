using System;

namespace WelmeLio.Core.REST.Client.Errors.Mapped
{
    /// <summary>
    /// Exception that will be thrown when a special condition has occurred
    /// on the server side.
    /// </summary>
    [Serializable]
    public class ServerException : WelmeLio.Core.REST.Client.Errors.Shared.RemoteAPIException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServerException(string errorMessage) : base(errorMessage)
        {
        }
          
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServerException(Exception ex) : base(ex)
        {
        }
    }
}
