/*
 * Stands up a local HttpListener on a free loopback port and checks WebLynxSecureClient against
 * two canned JSON replies. A fetch of the known bucket must return its fields, and a fetch of any
 * other id must throw NotFoundException carrying the reply's error entry. Serve answers a fixed
 * number of requests in order, and the test awaits it last so that a server-side failure also
 * fails the test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Linker.Online.Model.Shared.Query;
using Linker.Online.Service;
using WelmeLio.Core.REST.Client.Errors.Mapped;
using Xunit;

namespace Linker.Tests.REST
{
    public class RemoteClientTests
    {
        /// <summary>
        /// A fresh id each run, and the only bucket id the fake server answers with data.
        /// </summary>
        private static readonly Guid Known = Guid.NewGuid();

        /// <summary>
        /// Handles exactly count requests and then returns.
        /// </summary>
        private static async Task Serve(HttpListener listener, int count)
        {
            for (int i = 0; i < count; i++)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                // Both the path and the token header must match; any other request, including one
                // with the right path but another token, gets the 404 error body.
                bool known = context.Request.Url.AbsolutePath == $"/api/v1/Shared/Buckets/{Known}"
                    && context.Request.Headers["Security-Token"] == "token-1";
                string body = known
                    ? $"{{\"data\":{{\"id\":\"{Known}\",\"name\":\"Links\",\"roles\":[\"OWNER\"],\"linkCount\":3}},\"errors\":null}}"
                    : "{\"Data\":null,\"Errors\":[{\"Status\":404,\"Code\":\"BUCKETDOESNOTEXIST\",\"Detail\":\"No bucket\",\"AdditionalData\":{}}]}";
                context.Response.StatusCode = known ? 200 : 404;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                await context.Response.OutputStream.WriteAsync(bytes);
                context.Response.Close();
            }
        }

        [Fact]
        public async Task ReplyDataIsReturnedAndErrorsMapToTheirException()
        {
            // Binding to port 0 lets the OS pick a free port, which is read and then released so
            // the HttpListener can take it.
            TcpListener probe = new(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using HttpListener listener = new();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // The two requests expected here match the two fetches below; the task is awaited only
            // at the end.
            Task server = Serve(listener, 2);

            using WebLynxSecureClient client = new($"http://127.0.0.1:{port}/", "token-1");
            Bucket bucket = await client.Buckets.BucketFetch(Known);
            Assert.Equal((Known, "Links", "OWNER", 3), (bucket.ID, bucket.Name, bucket.Roles[0], bucket.LinkCount));

            // A new random id never equals Known, so this request takes the 404 branch of Serve.
            NotFoundException error = await Assert.ThrowsAsync<NotFoundException>(() => client.Buckets.BucketFetch(Guid.NewGuid()));
            Assert.Equal(("BUCKETDOESNOTEXIST", 404), (error.ErrorEntries[0].Code, error.ErrorEntries[0].Status));
            await server;
        }
    }
}
