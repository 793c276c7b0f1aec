using System;
using System.Net;

namespace WelmeLio.Core.REST.Client.Errors.Local
{
    /// <summary>
    /// Exception that will be thrown for HTTP error responses.
    /// </summary>
    [Serializable]
    public class HttpTransportException : WelmeLio.Core.REST.Client.Errors.Shared.RESTAPIException
    {
        /// <summary>
        /// Only the numeric status is stored; no response body is kept.
        /// </summary>
        private readonly HttpStatusCode _statusCode;

        /// <summary>
        /// Constructor.
        /// </summary>
        public HttpTransportException(HttpStatusCode statusCode)
            : base(string.Format("HTTP error{0} occured.", statusCode))
        {
            // The message places the status name directly after "error" with no space, for example
            // "HTTP errorNotFound occured.".
            _statusCode = statusCode;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public HttpTransportException(HttpStatusCode statusCode, Exception ex)
            : base (string.Format("HTTP error{0} occured.", statusCode), ex)
        {
            _statusCode = statusCode;
        }

        /// <summary>
        /// Returns the actual HTTP status error code from the server.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get { return _statusCode; }
        }
    }
}
