using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Linker.Online.Model.Authentication;
using Linker.Online.Model.Shared.User;
using Linker.Online.Service;
using Microsoft.AspNetCore.Builder;

namespace Linker.Tests.Online
{
    /// <summary>
    /// The stand-in of the online service hosted in-process on 127.0.0.1, its records in a temporary folder
    /// </summary>
    public sealed class OnlineServiceHost : IAsyncDisposable
    {
        private readonly string _data = Directory.CreateTempSubdirectory("linker-online-").FullName;
        private WebApplication _service;

        /// <summary>
        /// The service address, ending in '/'
        /// </summary>
        public string Endpoint { get; private set; }

        public static async Task<OnlineServiceHost> StartAsync()
        {
            OnlineServiceHost host = new OnlineServiceHost();
            host._service = Linker.OnlineService.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", host._data });
            await host._service.StartAsync();
            host.Endpoint = host._service.Urls.First() + "/";
            return host;
        }

        /// <summary>
        /// Registers a user and logs in through 003's open client
        /// </summary>
        public async Task<TokenSet> SignUp(string email)
        {
            using WebLynxOpenClient open = WebLynxOpenClient.Open(Endpoint);
            await open.User.Register(new LynxUserIdentification { Email = email, Password = "secret" });
            return await open.User.Login(new LynxUserIdentification { Email = email, Password = "secret" });
        }

        public async ValueTask DisposeAsync()
        {
            await _service.DisposeAsync();
            Directory.Delete(_data, true);
        }
    }
}
