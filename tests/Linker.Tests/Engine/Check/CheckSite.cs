/*
 * An in-process ASP.NET Core server on a free loopback port that answers a fixed set of paths for
 * the engine tests. It serves HTML pages with and without icon links, a two-step redirect chain,
 * 404, 403 and 500 answers, and a page that stalls for 40 seconds. It also serves PNG and ICO
 * images and a small linked site under /site. xUnit builds one instance per test class through
 * IClassFixture and disposes it after the class, so all tests of a class share Root. Any path not
 * listed falls through to a bare 404.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// A small web site on 127.0.0.1: pages, redirects, error answers, a slow page, icons and a
    /// few linked pages
    /// </summary>
    public sealed class CheckSite : IDisposable
    {
        /// <summary>
        /// A 1x1 PNG, and an icon file holding it
        /// </summary>
        public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");
        /// <summary>
        /// Png.Length is cast to byte when it goes into the header, so the value written is the
        /// length modulo 256.
        /// </summary>
        public static readonly byte[] Ico = new byte[] { 0, 0, 1, 0, 1, 0, 1, 1, 0, 0, 1, 0, 32, 0, (byte)Png.Length, 0, 0, 0, 22, 0, 0, 0 }.Concat(Png).ToArray();

        private readonly WebApplication _app;

        public string Root { get; }

        public CheckSite()
        {
            // The zone the engine's managers look their services up in
            _ = EngineZone.EnvironmentService;
            // The slim builder keeps the host small, and clearing the logging providers keeps
            // request logs out of the test output.
            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            // Port 0 lets the operating system choose a free port, so the real address is only
            // known after start and is read from IServerAddressesFeature below.
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            _app = builder.Build();
            _app.Run(Answer);
            // Blocking on StartAsync means the constructor returns only once the server listens.
            _app.StartAsync().Wait();
            // TrimEnd('/') lets tests append paths that begin with a slash, as in Root +
            // "/page.html".
            Root = _app.Services.GetService(typeof(IServer)) is IServer server
                ? server.Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/')
                : throw new InvalidOperationException();
        }

        /// <summary>
        /// An address on 127.0.0.1 where nothing listens
        /// </summary>
        public static string ClosedPort()
        {
            // Binds port 0 to learn a free port, then stops the listener so nothing accepts
            // connections on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + iPort + "/";
        }

        private static Task Html(HttpContext context, string strBody)
        {
            context.Response.ContentType = "text/html; charset=utf-8";
            return context.Response.WriteAsync(strBody);
        }

        /// <summary>
        /// Each case writes its answer and returns, so only a path with no case reaches the 404 at
        /// the end.
        /// </summary>
        private static async Task Answer(HttpContext context)
        {
            string strPath = context.Request.Path.Value;
            switch (strPath)
            {
                case "/page.html":
                    // The title holds two spaces while LinkCheckTests expects "Test Page" with
                    // one. The script block is there so the tests can check that it is absent from
                    // stored content.
                    await Html(context, "<html><head><title>Test  Page</title><meta name=\"description\" content=\"A page to check\">"
                        + "<link rel=\"icon\" href=\"/icon.png\"><link rel=\"canonical\" href=\"/canonical.html\">"
                        + "<link rel=\"alternate\" type=\"application/rss+xml\" href=\"/feed.xml\"></head>"
                        + "<body><div><h1>Heading</h1><p>Some text of the page that is long enough to be its content.</p><script>var x;</script></div></body></html>");
                    return;
                case "/plain.html":
                    await Html(context, "<html><head><title>Plain</title></head><body><p>No icon link</p></body></html>");
                    return;
                case "/redirect1":
                    // Redirect answers with a relative Location, so /redirect1 leads to /redirect2
                    // and then to /page.html.
                    context.Response.Redirect("/redirect2");
                    return;
                case "/redirect2":
                    context.Response.Redirect("/page.html");
                    return;
                case "/missing":
                    // These error cases set only a status and send no body.
                    context.Response.StatusCode = 404;
                    return;
                case "/forbidden":
                    context.Response.StatusCode = 403;
                    return;
                case "/error":
                    context.Response.StatusCode = 500;
                    return;
                case "/slow":
                    // The delay is cancelled when the client drops the request, and ContinueWith
                    // absorbs that cancellation so the handler ends without an exception.
                    // LinkCheckTests expects this path to end as TimeOut and waits up to 45
                    // seconds for it.
                    await Task.Delay(40000, context.RequestAborted).ContinueWith(_ => { });
                    return;
                case "/icon.png":
                    context.Response.ContentType = "image/png";
                    // The image bytes are written to Body directly, since the WriteAsync used in
                    // Html takes a string.
                    await context.Response.Body.WriteAsync(Png);
                    return;
                case "/favicon.ico":
                    context.Response.ContentType = "image/x-icon";
                    await context.Response.Body.WriteAsync(Ico);
                    return;
                case "/site/index.html":
                    // The start page links in three ways: relative (a.html), root-relative
                    // (/site/b.html) and to another host. SiteImportTests expects only the two
                    // same-site pages to be followed.
                    await Html(context, "<html><head><title>Site</title></head><body><a href=\"a.html\">Page A</a> <a href=\"/site/b.html\">Page B</a> <a href=\"http://other.invalid/x.html\">Away</a></body></html>");
                    return;
                case "/site/a.html":
                    // gone.html has no case, so it gets the fallback 404 and the scan lists it as
                    // Missing; the link to index.html leads back to the start page.
                    await Html(context, "<html><head><title>A</title></head><body><a href=\"c.html\">Page C</a> <a href=\"index.html\">Home</a> <a href=\"gone.html\">Gone</a></body></html>");
                    return;
                case "/site/b.html":
                case "/site/c.html":
                    // The title is the path itself, for example /site/b.html.
                    await Html(context, "<html><head><title>" + strPath + "</title></head><body><p>Leaf</p></body></html>");
                    return;
            }
            context.Response.StatusCode = 404;
        }

        public void Dispose()
        {
            // Stopping waits for the server to shut down before the host is disposed.
            _app.StopAsync().Wait();
            ((IDisposable)_app).Dispose();
        }
    }
}
