using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// Fetches addresses on its executor threads with HttpClient (redirects followed). For each
    /// answer the factory chooses a result: a fetch result (or, when it makes none, the detect
    /// result) takes in the body between OnFetchInitialise and OnFetchComplete; a failed request
    /// or an answer that is no success gets an error result, whose OnFetchComplete is called at
    /// once. Then OnTaskComplete runs, and the base of it calls the caller's callback with the
    /// tracker, whose Result is the result.
    /// </summary>
    public class ResourceFetchManager : ThreadQueue<ISiteFetchTask, ExecutorPool<ISiteFetchTask>>
    {
        #region Fields

        /// <summary>
        /// The largest body taken in
        /// </summary>
        private const long MaxBodyBytes = 16L * 1024 * 1024;

        private static readonly HttpClient _httpClient = CreateClient();

        private readonly IResultFactory _resultFactory;
        private readonly MIMETypeFileMap _mimeTypeFileMap;
        private readonly TimeSpan _timeRequestTimeout = TimeSpan.FromSeconds(30);

        #endregion

        #region Constructors

        public ResourceFetchManager(IResultFactory resultFactory, MIMETypeFileMap mimeTypeFileMap)
        {
            _resultFactory = resultFactory;
            _mimeTypeFileMap = mimeTypeFileMap;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The application's MIME map (null when none is registered)
        /// </summary>
        public MIMETypeFileMap MIMETypes
        {
            get { return _mimeTypeFileMap; }
        }

        /// <summary>
        /// How long one fetch, body included, may take before it is reported as TimedOut
        /// </summary>
        public TimeSpan RequestTimeout
        {
            get { return _timeRequestTimeout; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Queues a fetch; bFront puts it before the fetches already waiting. The callback gets
        /// the returned tracker once the result is complete.
        /// </summary>
        public ITracker QueueFetchTask(string strURL, object objParam, Action<ITracker> actComplete, bool bFront)
        {
            SiteFetchTask task = new SiteFetchTask(strURL, objParam, actComplete);
            Task_List.Push(task, bFront);
            return task;
        }

        public void QueueFetchTask(string strURL, object objParam, bool bFront)
        {
            QueueFetchTask(strURL, objParam, null, bFront);
        }

        /// <summary>
        /// Runs on the executor thread after a fetch; derived managers call the base last, which
        /// reports to the caller
        /// </summary>
        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            (task as SiteFetchTask)?.ReportComplete();
            base.OnTaskComplete(task);
        }

        #endregion

        #region Fetch

        /// <summary>
        /// Fetches the task's address and returns its completed result
        /// </summary>
        internal ResultBase Fetch(SiteFetchTask task)
        {
            object objParam = task.Params;
            Stopwatch swDuration = Stopwatch.StartNew();
            ResourceReader reader = new ResourceReader(task.TaskUrl, task.TaskUrl, new MIMEType(string.Empty));

            using (CancellationTokenSource ctsTimeout = CancellationTokenSource.CreateLinkedTokenSource(task.CancelToken))
            {
                ctsTimeout.CancelAfter(RequestTimeout);
                ResultFetch resultFetch = null;
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, new Uri(task.TaskUrl, UriKind.Absolute)))
                    using (HttpResponseMessage response = _httpClient.Send(request, HttpCompletionOption.ResponseHeadersRead, ctsTimeout.Token))
                    {
                        string strContentType = response.Content.Headers.ContentType?.ToString() ?? string.Empty;
                        reader = new ResourceReader(task.TaskUrl, response.RequestMessage?.RequestUri?.AbsoluteUri ?? task.TaskUrl, new MIMEType(strContentType));

                        if (!response.IsSuccessStatusCode)
                        {
                            reader.Duration = (int)swDuration.ElapsedMilliseconds;
                            HttpRequestException expStatus = new HttpRequestException(
                                string.Concat("The server answered ", (int)response.StatusCode, " ", response.ReasonPhrase), null, response.StatusCode);
                            return CompleteError(reader, expStatus, ResponseStatusMap.FromStatusCode(response.StatusCode), objParam);
                        }
                        if (response.Content.Headers.ContentLength > MaxBodyBytes)
                        {
                            return CompleteError(reader, new InvalidDataException("The body is larger than " + MaxBodyBytes + " bytes"), ResponseStatus.MessageLengthLimitExceeded, objParam);
                        }

                        resultFetch = _resultFactory.CreateFetchResult(reader, objParam) ?? _resultFactory.CreateDetectResult(reader, objParam);
                        resultFetch.FetchInitialise();
                        using (Stream streamBody = response.Content.ReadAsStream(ctsTimeout.Token))
                        using (Stream streamLimited = new LimitedReadStream(streamBody, MaxBodyBytes, ctsTimeout.Token))
                        {
                            resultFetch.ReadBody(streamLimited, response.Content.Headers.ContentType?.CharSet, ctsTimeout.Token);
                        }
                        ctsTimeout.Token.ThrowIfCancellationRequested();
                        reader.Duration = (int)swDuration.ElapsedMilliseconds;
                        resultFetch.FetchComplete();
                        return resultFetch;
                    }
                }
                catch (Exception expError)
                {
                    resultFetch?.Dispose();
                    reader.Duration = (int)swDuration.ElapsedMilliseconds;
                    ResponseStatus responseStatus;
                    if (expError is OperationCanceledException)
                    {
                        responseStatus = task.CancelToken.IsCancellationRequested ? ResponseStatus.Cancelled : ResponseStatus.TimedOut;
                    }
                    else if (expError is InvalidDataException)
                    {
                        responseStatus = ResponseStatus.MessageLengthLimitExceeded;
                    }
                    else
                    {
                        responseStatus = ResponseStatusMap.FromException(expError);
                    }
                    return CompleteError(reader, expError, responseStatus, objParam);
                }
            }
        }

        private ResultBase CompleteError(ResourceReader reader, Exception expError, ResponseStatus responseStatus, object objParam)
        {
            ResultError resultError = _resultFactory.CreateErrorResult(reader, expError, responseStatus, objParam);
            resultError.FetchComplete();
            return resultError;
        }

        private static HttpClient CreateClient()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler
            {
                AllowAutoRedirect = true,
                MaxAutomaticRedirections = 10,
                AutomaticDecompression = DecompressionMethods.All,
                UseCookies = false,
                ConnectTimeout = TimeSpan.FromSeconds(30)
            };
            HttpClient client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; WelmeLio.WEBEngine)");
            client.DefaultRequestHeaders.Accept.ParseAdd("text/html,application/xhtml+xml,*/*;q=0.8");
            return client;
        }

        #endregion
    }
}
