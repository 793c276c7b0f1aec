using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using WelmeLio.Core.REST.Client.Defaults;
using WelmeLio.Core.REST.Client.Errors.Local;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Utility;

namespace WelmeLio.Core.REST.Client.Service
{
    /// <summary>
    /// Service proxy to a REST Application for GETs that download binary files.
    /// </summary>
    public class BinaryGetter : IBinaryGetter
    {
        /// <summary>
        /// This field is not readonly because Dispose clears it; any call made after Dispose has no
        /// error processor.
        /// </summary>
        private IRemoteErrorProcessor _errorProcessor;
        /// <summary>
        /// The remote client is not owned by this class, so Dispose leaves it open for other users.
        /// </summary>
        private readonly IRemoteClient _remoteClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BinaryGetter(IRemoteClient restClient)
        {
            _remoteClient   = restClient;
            _errorProcessor = new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BinaryGetter(IRemoteClient restClient, IRemoteErrorProcessor errorProcessor)
        {
            _remoteClient   = restClient;
            // A null processor falls back to the default mapping, so error checks always have one
            // to use.
            _errorProcessor = errorProcessor ?? new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Releases the client.
        /// </summary>
        public void Dispose()
        {
            // Only the processor reference is dropped; the shared remote client is not disposed
            // here.
            _errorProcessor = null;
        }

        /// <summary>
        /// Makes a request to a URL and returns the response Stream.
        /// </summary>
        public async Task<MemoryStream> GetResponseAsync(string baseUrl, params object[] urlparameters)
        {
            // The URL is built with composite formatting, so a literal brace in baseUrl must be
            // doubled, as in "{{".
            var url = string.Format(baseUrl, urlparameters );

            return await GetResponseAsync(url).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes a request to a URL and returns the response stream.
        /// </summary>
        public async Task<MemoryStream> GetResponseAsync(string url)
        {
            HttpResponseMessage responseMessage;

            try
            {
                // Only failures that occur while sending are wrapped as TransportException; HTTP
                // error statuses are handled after the await.
                responseMessage = await _remoteClient.GetAsync(url);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }

            // READ IT
            return await DeserializationUtil.ReadResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the GET and return back the response stream.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string url)
        {
            HttpResponseMessage responseMessage;

            try
            {
                // Send failures are wrapped as TransportException, the same way as in
                // GetResponseAsync.
                responseMessage = await _remoteClient.GetAsync(url);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }

            // GET IT
            return await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }


    }
}
