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
    /// Service proxy to a REST Application special writer methods for binary in and out.
    /// </summary>
    public class BinaryWriter : IBinaryWriter
    {
        /// <summary>
        /// This field is not readonly because Dispose clears it.
        /// </summary>
        private IRemoteErrorProcessor _errorProcessor;
        private readonly IRemoteClient _remoteClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        public BinaryWriter(IRemoteClient restClient)
        {
            _remoteClient   = restClient;
            _errorProcessor = new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BinaryWriter(IRemoteClient restClient, IRemoteErrorProcessor errorProcessor)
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
            // The shared remote client is left open; only the processor reference is released.
            _errorProcessor = null;
        }

        /// <summary>
        /// Posts JSON to the URL and gets back a response stream.
        /// </summary>
        public async Task<MemoryStream> PostRequestAsync(string url, object content)
        {
            // Serialization failures are also reported as TransportException, because encoding
            // happens inside the wrapped call.
            var responseMessage = await _PostJsonAsync(url, content);
            return await DeserializationUtil.ReadResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes a PUT with the specified stream for upload and gets back a response stream.
        /// </summary>
        public async Task<Stream> PutStreamAsync(string url, Stream streamUpload)
        {
            var responseMessage = await _PutStreamAsync(url, streamUpload);
            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
            return await responseMessage.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Utility method for making the post calls.
        /// </summary>
        private async Task<HttpResponseMessage> _PostJsonAsync(string url, object content)
        {
            try
            {
                // Encoding happens inside the try block, so a serialization error surfaces as
                // TransportException and not as a decoding error.
                var postContent = SerializationUtil.SerializeJSONPayload(content);
                return await _remoteClient.PostAsync(url, postContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Utility method for making the stream PUT calls.
        /// </summary>
        private async Task<HttpResponseMessage> _PutStreamAsync(string url, Stream content)
        {
            try
            {
                // StreamContent reads the caller's stream from its current position and does not
                // rewind it first.
                var streamContent =  new StreamContent(content);
                return await _remoteClient.PutAsync(url, streamContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

    }
}
