using System;
using System.Net.Http;
using System.Threading.Tasks;
using WelmeLio.Core.REST.Client.Defaults;
using WelmeLio.Core.REST.Client.Errors.Local;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Utility;

namespace WelmeLio.Core.REST.Client.Service
{
    /// <summary>
    /// Service proxy to a REST Application for GETs (read stuff).
    /// 
    /// This works in conjunction with a RemoteClient.
    /// </summary>
    public class RestGetter : IRestGetter
    {
        /// <summary>
        /// This field is not readonly because Dispose clears it.
        /// </summary>
        private IRemoteErrorProcessor _errorProcessor;
        private readonly IRemoteClient _remoteClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RestGetter(IRemoteClient restClient)
        {
            _remoteClient   = restClient;
            _errorProcessor = new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RestGetter(IRemoteClient restClient, IRemoteErrorProcessor errorProcessor)
        {
            _remoteClient   = restClient;
            // A null processor falls back to the default mapping.
            _errorProcessor = errorProcessor ?? new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Releases the client.
        /// </summary>
        public void Dispose()
        {
            // The shared remote client is not disposed here.
            _errorProcessor = null;
        }

        /// <summary>
        /// Executes the GET and gets back a response.
        /// </summary>
        public async Task<T> GetResponseAsync<T>(string baseUrl, params object[] urlparameters)
        {
            // Composite formatting is used, so literal braces in baseUrl must be doubled.
            var url = string.Format(baseUrl, urlparameters );

            return await GetResponseAsync<T>(url).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the GET and gets back a response.
        /// </summary>
        public async Task<T> GetResponseAsync<T>(string url)
        {
            HttpResponseMessage responseMessage;

            try
            {
                // Only failures while sending become TransportException; a bad status is mapped by
                // the error processor afterwards.
                responseMessage = await _remoteClient.GetAsync(url);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }

            // This throws the mapped remote exception for any status the processor treats as an
            // error, and DecodingResponseException when the body is not valid JSON.
            return await DeserializationUtil.DeserializeResponse<T>(responseMessage, _errorProcessor).ConfigureAwait(false);
        }
    }
}
