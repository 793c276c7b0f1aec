using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelmeLio.Core.REST.Client.Interface
{
    /// <summary>
    /// HTTP transport to a remote service; the getters and writers send their requests through it.
    /// </summary>
    public interface IRemoteClient : IDisposable
    {
        /// <summary>
        /// Send a GET request.
        /// </summary>
        Task<HttpResponseMessage> GetAsync(string requestUri);

        /// <summary>
        /// Send a DELETE request.
        /// </summary>
        Task<HttpResponseMessage> DeleteAsync(string requestUri);

        /// <summary>
        /// Send a POST request with a body.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content);

        /// <summary>
        /// Send a POST request with a form body.
        /// </summary>
        Task<HttpResponseMessage> PostAsync(string requestUri, FormUrlEncodedContent content);

        /// <summary>
        /// Send a PUT request with a body.
        /// </summary>
        Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content);
    }
}
