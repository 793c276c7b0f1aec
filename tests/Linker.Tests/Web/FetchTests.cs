/*
 * The engine's fetch manager is run against a local HttpListener that serves fixed answers: a
 * windows-1252 page, a redirect to it, a small image, and error statuses. The test factory picks
 * the result from the content type and the parameter. HTML gives a text buffer, or a
 * link-collecting result when the parameter is "links". Other content gives null, and the tests
 * expect a detect result in that case. Failures give an error result that carries a status.
 * Manager.Fetch queues one task, starts the worker thread and blocks until that task's completion
 * callback fires. Dispose stops the manager, then closes the listener, which ends the serve loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;
using System.Linq;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process;
using Xunit;

namespace Linker.Tests.Web
{
    public class FetchTests : IDisposable
    {
        /// <summary>
        /// Collects the links of the page the way the engine's page results add their processors
        /// </summary>
        private class LinksResult : ResultProcessPageList
        {
            /// <summary>
            /// This is created only in OnFetchInitialise, because ResponseURL is known by then.
            /// After a redirect it is the final address, so "next" resolves to base + "next" and
            /// not against "/moved".
            /// </summary>
            public ResourceExtractorLink Extractor;
            public int? DurationAtComplete;
            public LinksResult(IResourceReader reader) : base(reader) { }
            protected override void OnFetchInitialise()
            {
                Extractor = new ResourceExtractorLink(null, URLHelper.FilterSpecialLink) { BaseAddress = ResponseURL };
                AddProcessor(Extractor);
                base.OnFetchInitialise();
            }
            protected override void OnFetchComplete()
            {
                // Captures Duration when completion runs; the test only checks that it has a value
                // by then.
                DurationAtComplete = Duration;
                base.OnFetchComplete();
            }
        }

        private class TextFactory : IResultFactory
        {
            /// <summary>
            /// Non-HTML content returns null rather than a fetch result. For HTML, the parameter
            /// "links" chooses LinksResult and anything else chooses the plain text buffer.
            /// </summary>
            public ResultFetch CreateFetchResult(IResourceReader reader, object objParam) => !reader.ContentType.IsHTML() ? null : "links".Equals(objParam) ? new LinksResult(reader) : new ResultFetchTextBuffer(reader);
            public ResultDetect CreateDetectResult(IResourceReader reader, object objParam) => new ResultDetect(reader);
            public ResultError CreateErrorResult(IResourceReader reader, Exception expError, ResponseStatus responseStatus, object objParam) => new ResultError(reader, expError, responseStatus);
        }

        private class Manager : ResourceFetchManager
        {
            public Manager() : base(new TextFactory(), null) { }

            public object Fetch(string strURL, object objParam = null)
            {
                using (ManualResetEventSlim evDone = new ManualResetEventSlim())
                {
                    // The completion callback only sets the event; the result is read from the
                    // tracker once the wait returns.
                    ITracker tracker = QueueFetchTask(strURL, objParam, t => evDone.Set(), true);
                    Thread_Start();
                    // Wait returns false after 20 seconds, so a fetch that never completes fails
                    // the test instead of hanging it.
                    Assert.True(evDone.Wait(TimeSpan.FromSeconds(20)));
                    return tracker.Result;
                }
            }
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _strBase;
        private readonly Manager _manager = new Manager();

        public FetchTests()
        {
            // The listener prefix needs a fixed port, so one is taken from FreePort before the
            // listener starts.
            int iPort = FreePort();
            _strBase = "http://127.0.0.1:" + iPort + "/";
            _listener.Prefixes.Add(_strBase);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// Binding to port 0 makes the system choose a free loopback port; the probe is stopped so
        /// the port can be used again.
        /// </summary>
        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int iPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return iPort;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContextAsync throws, and returning here
                // ends the background loop.
                try { context = await _listener.GetContextAsync(); } catch { return; }
                HttpListenerResponse response = context.Response;
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/page":
                        Write(response, "text/html; charset=windows-1252", Encoding.Latin1.GetBytes("<html><head><title>Caf\u00e9 \u0080</title></head><body><a href=\"next\">Next</a></body></html>"));
                        break;
                    case "/moved":
                        // HttpListenerResponse.Redirect sets a redirect status and a Location
                        // header pointing at /page.
                        response.Redirect(_strBase + "page");
                        response.Close();
                        break;
                    case "/image":
                        Write(response, "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47 });
                        break;
                    default:
                        // /forbidden answers 403, /broken answers 500 and any other path 404.
                        // These are the statuses the error test expects as Forbidden,
                        // ProtocolError and NotFound.
                        response.StatusCode = context.Request.Url.AbsolutePath == "/forbidden" ? 403 : context.Request.Url.AbsolutePath == "/broken" ? 500 : 404;
                        response.Close();
                        break;
                }
            }
        }

        private static void Write(HttpListenerResponse response, string strType, byte[] abBody)
        {
            // If the client has already gone, the write can throw HttpListenerException; it is
            // ignored so the serve loop keeps running.
            try
            {
                response.ContentType = strType;
                response.OutputStream.Write(abBody, 0, abBody.Length);
                response.Close();
            }
            catch (HttpListenerException) { }
        }

        public void Dispose()
        {
            _manager.Dispose();
            _listener.Close();
        }

        [Fact]
        public void PageIsFetchedThroughRedirectsAndDecodedWithItsCharset()
        {
            ResultFetchTextBuffer result = Assert.IsType<ResultFetchTextBuffer>(_manager.Fetch(_strBase + "moved"));
            // URL keeps the address that was requested, while ResponseURL is the address reached
            // after the redirect.
            Assert.Equal(_strBase + "moved", result.URL);
            Assert.Equal(_strBase + "page", result.ResponseURL);
            Assert.Contains("<title>Caf\u00e9 \u20ac</title>", result.TextBuffer.ToString());
            Assert.True(result.Duration >= 0);
        }

        [Fact]
        public void PageProcessorsAddedAtInitialiseSeeThePageBeforeCompletion()
        {
            LinksResult result = Assert.IsType<LinksResult>(_manager.Fetch(_strBase + "moved", "links"));
            // Exactly one link is found, and it is resolved against the page reached after the
            // redirect.
            Assert.Equal(new[] { _strBase + "next" }, result.Extractor.Links.Select(l => l.FullURL));
            Assert.NotNull(result.DurationAtComplete);
        }

        [Fact]
        public void ContentWithoutFetchResultFallsBackToTheDetectResult()
        {
            ResultDetect result = Assert.IsType<ResultDetect>(_manager.Fetch(_strBase + "image"));
            Assert.True(result.ContentType.IsImage());
        }

        [Theory]
        [InlineData("missing", ResponseStatus.NotFound)]
        [InlineData("forbidden", ResponseStatus.Forbidden)]
        [InlineData("broken", ResponseStatus.ProtocolError)]
        public void FailedAnswersGiveAnErrorWithTheirStatus(string strPath, ResponseStatus status)
        {
            // Each status code sent by Serve must map to its own ResponseStatus: 404 to NotFound,
            // 403 to Forbidden and 500 to ProtocolError.
            ResultError result = Assert.IsType<ResultError>(_manager.Fetch(_strBase + strPath));
            Assert.Equal(status, result.Status);
        }

        /// <summary>
        /// FreePort stops its probe, so nothing listens on the returned port and the connection is
        /// refused.
        /// </summary>
        [Fact]
        public void ClosedPortIsReportedAsNoResponse()
        {
            // a timeout is reported through the link check's job (LinkCheckTests)
            Assert.Equal(ResponseStatus.NoResponse, Assert.IsType<ResultError>(_manager.Fetch("http://127.0.0.1:" + FreePort() + "/")).Status);
        }
    }
}
