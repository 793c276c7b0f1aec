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
    /// Service proxy to a REST Application for POSTs (write stuff).
    /// 
    /// This works in conjunction with a RemoteClient.
    /// </summary>
    public class RestWriter : IRestWriter
    {
        /// <summary>
        /// This field is not readonly because Dispose clears it.
        /// </summary>
        private IRemoteErrorProcessor _errorProcessor;
        private readonly IRemoteClient _remoteClient;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RestWriter(IRemoteClient restClient)
        {
            _remoteClient   = restClient;
            _errorProcessor = new RemoteErrorProcessorDefault();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RestWriter(IRemoteClient restClient, IRemoteErrorProcessor errorProcessor)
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
            // Only the processor reference is dropped; the shared remote client stays open.
            _errorProcessor = null;
        }

        /// <summary>
        /// Executes the POST with an object that will be serialized.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        public async Task PostAsync(string urlFormat, object content, params object[] urlparameters)
        {
            // Composite formatting is used, so literal braces in urlFormat must be doubled, as in
            // "{{".
            var url = string.Format(urlFormat, urlparameters );

            // A null content is sent as an empty body, not as the JSON literal null.
            var responseMessage = await _PostJsonAsync(url, content);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the POST with an object that will be serialized.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        /// <param name="url">Target URL for the REST method.</param>
        /// <param name="content">Object to serialize to JSON.</param>
        public async Task PostAsync(string url, object content)
        {
            var responseMessage = await _PostJsonAsync(url, content);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the POST (with no content) to the specified URL.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        public async Task PostAsync(string url)
        {
            // Passing null sends an empty body while still declaring a JSON content type.
            var responseMessage = await _PostJsonAsync(url, null);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts JSON to the specified URL and expects an answer back.
        /// 
        /// The request and response are serialized in JSON format.
        /// </summary>
        public async Task<T> PostRequestAsync<T>(string url, object content)
        {
            // A string argument is sent exactly as given rather than being encoded as a quoted
            // JSON string; every other type is encoded to JSON.
            var responseMessage = content is string ? await _PostRawAsync(url, content as string) : await _PostJsonAsync(url, content);

            return await DeserializationUtil.DeserializeResponse<T>(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the multi-part FORM to the specified URL and expects an answer back.
        /// </summary>
        public async Task<T> PostRequestAsync<T>(string url, FormUrlEncodedContent content)
        {
            // The form content is posted with its own form content type, not as JSON.
            var responseMessage = await _PostFormAsync(url, content);

            return await DeserializationUtil.DeserializeResponse<T>(responseMessage, _errorProcessor).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Executes the PUT with an object that will be serialized.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        public async Task PutAsync(string urlFormat, object content, params object[] urlparameters)
        {
            // Composite formatting is used, so literal braces in urlFormat must be doubled.
            var url = string.Format(urlFormat, urlparameters );

            var responseMessage = await _PutJsonAsync(url, content);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the PUT with an object that will be serialized.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        /// <param name="url">Target URL for the REST method.</param>
        /// <param name="content">Object to serialize to JSON.</param>
        public async Task PutAsync(string url, object content)
        {
            var responseMessage = await _PutJsonAsync(url, content);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes the PUT (with no content) to the specified URL.
        /// 
        /// This expects no response and assumes the server returned a success.
        /// </summary>
        public async Task PutAsync(string url)
        {
            // Passing null sends an empty body with a JSON content type.
            var responseMessage = await _PutJsonAsync(url, null);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// PUTs JSON to the specified URL and expects an answer back.
        /// 
        /// The request and response are serialized in JSON format.
        /// </summary>
        public async Task<T> PutRequestAsync<T>(string url, object content)
        {
            var responseMessage = await _PutJsonAsync(url, content);

            return await DeserializationUtil.DeserializeResponse<T>(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// PUTs (with no payload) to the specified URL and expects an answer back.
        ///
        /// The response is in JSON format.
        /// </summary>
        public async Task<T> PutRequestAsync<T>(string url)
        {
            // The empty-body PUT still expects a response of the form ResponseData<T>.
            var responseMessage = await _PutJsonAsync(url, null);

            return await DeserializationUtil.DeserializeResponse<T>(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Executes a DELETE at the specified URL.
        /// </summary>
        public async Task DeleteAsync(string url)
        {
            var responseMessage = await _remoteClient.DeleteAsync(url).ConfigureAwait(false);

            await DeserializationUtil.ProcessResponse(responseMessage, _errorProcessor).ConfigureAwait(false);
        }

        /// <summary>
        /// Utility method for making the post calls.
        /// </summary>
        private async Task<HttpResponseMessage> _PostJsonAsync(string url, object content)
        {
            try
            {
                // Encoding happens inside the try block, so a serialization error surfaces as
                // TransportException.
                var postContent = SerializationUtil.SerializeJSONPayload(content);
                return await _remoteClient.PostAsync(url, postContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Utility method for making the post calls.
        /// </summary>
        private async Task<HttpResponseMessage> _PostFormAsync(string url, FormUrlEncodedContent content)
        {
            try
            {
                // Send failures are wrapped as TransportException.
                return await  _remoteClient.PostAsync(url, content).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Utility method for making the post calls.
        /// </summary>
        private async Task<HttpResponseMessage> _PostRawAsync(string url, string content)
        {
            try
            {
                // The raw string is sent without any encoding step or validation.
                var postContent = SerializationUtil.SerializeRawPayload(content);
                return await _remoteClient.PostAsync(url, postContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }

        /// <summary>
        /// Utility method for making PUT calls with JSON payloads.
        /// </summary>
        private async Task<HttpResponseMessage> _PutJsonAsync(string url, object content)
        {
            try
            {
                // Encoding happens inside the try block, so a serialization error surfaces as
                // TransportException.
                var postContent = SerializationUtil.SerializeJSONPayload(content);
                return await _remoteClient.PutAsync(url, postContent).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TransportException(ex);
            }
        }
    }
}
