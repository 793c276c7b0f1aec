/*
 * Declares a status-code test and a builder that turns a status code and response text into a
 * RESTAPIException.
 */
using WelmeLio.Core.REST.Client.Errors.Shared;
using System.Net;

namespace WelmeLio.Core.REST.Client.Interface
{
    public interface IRemoteErrorProcessor
    {
        bool IsError(HttpStatusCode statusCode);
        RESTAPIException CreateError(HttpStatusCode statusCode, string responseText);
    }
}
