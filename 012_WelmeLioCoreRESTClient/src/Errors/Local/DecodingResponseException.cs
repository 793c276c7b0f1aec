using System;
using WelmeLio.Core.REST.Client.Errors.Shared;

namespace WelmeLio.Core.REST.Client.Errors.Local
{
    /// <summary>
    /// Exception that will be thrown when a response could not
    /// be decoded.
    /// </summary>
    [Serializable]
    public class DecodingResponseException : RESTAPIException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DecodingResponseException(string errorMessage) : base(errorMessage)
        {
        }
          
        /// <summary>
        /// Constructor.
        /// </summary>
        public DecodingResponseException(Exception ex) : base(ex)
        {
        }
    }
}
