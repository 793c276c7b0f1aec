using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WelmeLio.Core.REST.Client.Extras;
using WelmeLio.Core.REST.Client.Interface;
using WelmeLio.Core.REST.Client.Utility;

namespace WelmeLio.Core.REST.Client.Service
{
    /// <summary>
    /// HTTP client to a remote service.
    /// </summary>
    public class RemoteClient : IRemoteClient
    {
        /// <summary>
        /// This is set to null on Dispose; any request made after that fails with a
        /// NullReferenceException.
        /// </summary>
        private HttpClient   _httpClient;
        private IRestMonitor _monitor;

        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoteClient(string baseAddress) : this(baseAddress, null, null)
        {
        }

        /// <summary>
        /// Constructor with token for requests.
        /// </summary>
        public RemoteClient(string baseAddress, string token) : this( baseAddress, token, null)
        {
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoteClient(string baseAddress, IRestMonitor monitor) : this(baseAddress, null, monitor)
        {
        }
        

        /// <summary>
        /// Constructor with token for requests.
        /// </summary>
        public RemoteClient(string baseAddress, string token, IRestMonitor monitor)
        {
            // The client must exist before headers are set, because SetStandardRequestHeaders
            // writes to its default headers.
            CreateClient(baseAddress);
            SetStandardRequestHeaders(token);

            _monitor = monitor;
        }

        /// <summary>
        /// Configures the global connection settings.
        /// </summary>
        static RemoteClient()
        {
            // These settings are process-wide and apply to every HTTP connection in the
            // application, not only to this client.
            ServicePointManager.DefaultConnectionLimit = 100;
            // Turning off Expect 100-continue avoids an extra round trip before a request body is
            // sent.
            ServicePointManager.Expect100Continue      = false;
        }

        /// <summary>
        /// Releases the http client.
        /// </summary>
        public void Dispose()
        {
            // The null check makes repeated calls to Dispose harmless.
            if (_httpClient != null)
            {
                _httpClient.Dispose();
                _httpClient = null;
                _monitor    = null;
            }
        }

        /// <summary>
        /// Posts as FORM to the remote server.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string requestUri, FormUrlEncodedContent content)
        {
            // Monitoring happens before sending, so the monitor sees the request even if the send
            // fails.
            MonitorRequest("POST", requestUri, content);

            var response = await _httpClient.PostAsync(requestUri, content).ConfigureAwait(false);

            // The response is passed to the monitor before the caller gets it; a monitor that
            // reads the body may consume it.
            return MonitorResponse(response);
        }

        /// <summary>
        /// Posts an HttpContent to the specified URL.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content)
        {
            MonitorRequest("POST", requestUri, content);

            var response = await _httpClient.PostAsync(requestUri, content).ConfigureAwait(false);

            return MonitorResponse(response);
        }

        /// <summary>
        /// PUTs an HttpContent to the specified URL.
        /// </summary>
        public async Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content)
        {
            MonitorRequest("PUT", requestUri, content);

            var response = await _httpClient.PutAsync(requestUri, content).ConfigureAwait(false);

            return MonitorResponse(response);
        }

        /// <summary>
        /// Gets a response from specified URL.
        /// </summary>
        public async Task<HttpResponseMessage> GetAsync(string requestUri)
        {
            MonitorRequest("GET", requestUri);

            var response = await _httpClient.GetAsync(requestUri).ConfigureAwait(false);

            return MonitorResponse(response);
        }

        /// <summary>
        /// Deletes a response from specified URL.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteAsync(string requestUri)
        {
            MonitorRequest("DELETE", requestUri);

            var response = await _httpClient.DeleteAsync(requestUri).ConfigureAwait(false);

            return MonitorResponse(response);
        }

        /// <summary>
        /// Creates the actual HTTP client.
        /// </summary>
        private void CreateClient(string baseAddress)
        {
            // CREATE A NEW CLIENT
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromMinutes( 5),
            };

            // SET
            _httpClient.BaseAddress = new Uri(baseAddress);

            // DEFAULT HEADERS
            _httpClient.DefaultRequestHeaders.Accept.Clear();
            // This Accept header is removed again by SetStandardRequestHeaders, which clears
            // Accept right after this method in the constructor.
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Constants.ApplicationJsonMedia));
        }

        /// <summary>
        /// Sets any standard REST headers.
        /// </summary>
        private void SetStandardRequestHeaders(string token)
        {
            _httpClient.DefaultRequestHeaders.Accept.Clear();

            // A null or empty token adds no header at all, so the request is sent without a token.
            if (!string.IsNullOrEmpty(token))
            {
                // STANDARD TOKEN HEADER ADD
                _httpClient.DefaultRequestHeaders.Add("Security-Token", token);
            }
        }

        /// <summary>
        /// Monitors the passed request if the monitor is active.
        /// </summary>
        private void MonitorRequest(string verb, string url)
        {
            if (_monitor != null)
            {
                try
                {
                    // The returned Task is not awaited, so only exceptions thrown synchronously
                    // are caught; an asynchronous failure inside the monitor is not observed here.
                    _monitor.LogRequest(verb, url);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Monitors the passed request if the monitor is active.
        /// </summary>
        private void MonitorRequest(string verb, string url, HttpContent content)
        {
            if (_monitor != null)
            {
                try
                {
                    // Monitor exceptions are swallowed so that logging can never fail a request.
                    _monitor.LogRequest(verb, url, content);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Monitors the passed response if the monitor is active.
        /// </summary>
        private HttpResponseMessage MonitorResponse(HttpResponseMessage responseMessage)
        {
            if (_monitor != null)
            {
                try
                {
                    // The logging Task is not awaited, so the monitor may still be reading the
                    // response while the caller already uses it.
                    _monitor.LogResponse(responseMessage);
                }
                catch (Exception)
                {
                }
            }

            return responseMessage;
        }
    }
}
