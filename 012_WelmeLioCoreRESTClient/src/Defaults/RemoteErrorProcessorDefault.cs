using System.Net;
using WelmeLio.Core.REST.Client.Errors.Mapped;
using WelmeLio.Core.REST.Client.Errors.Shared;
using WelmeLio.Core.REST.Client.Interface;

namespace WelmeLio.Core.REST.Client.Defaults
{
    /// <summary>
    /// Default implementation of Remote API Error implementation.
    /// </summary>
    public class RemoteErrorProcessorDefault : IRemoteErrorProcessor
    {
        /// <summary>
        /// Interrogates whether the HTTP status code indicates
        /// an error. If so, this method will return TRUE.
        /// </summary>
        /// <param name="statusCode">HTTP Status code of the response.</param>
        public virtual bool IsError(HttpStatusCode statusCode)
        {
            // Only 2xx counts as success, so redirects and 1xx statuses are also treated as
            // errors, for example 302 or 100.
            return (int) statusCode < 200 || (int) statusCode > 299;
        }

        /// <summary>
        /// Generates a proper exception to throw that represents the incoming
        /// response error process.
        /// </summary>
        /// <param name="statusCode">HTTP Status code of the response.</param>
        /// <param name="responseText">Text of the response.</param>
        public virtual RESTAPIException CreateError(HttpStatusCode statusCode, string responseText)
        {
            // Any status not listed below, such as 403 or 500, falls through to ServerException.
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    return new DataValidationException(responseText);

                case HttpStatusCode.Unauthorized:
                    return new UnauthorizedException(responseText);

                case HttpStatusCode.NotFound:
                    return new NotFoundException(responseText);

                case HttpStatusCode.Conflict:
                    return new DataConflictException(responseText);

                case HttpStatusCode.Accepted:
                    // Accepted (202) lies within 2xx, so IsError never passes it here; an override
                    // of IsError that does flag it would get null back, and the throw on a null
                    // value fails with a NullReferenceException.
                    return null;

                default:
                    return new ServerException(responseText);
            }
            
        }
    }
}
