// A stand-in for the online service that 003 (Linker.Online) and 012 (WelmeLio.Core.REST.Client) call:
// accounts, buckets with their shares, and the v2 binary sync. Accounts and buckets are kept in memory,
// the sync records in a data folder through 010's FileStore. Sign-in is a plain stand-in: no mail is sent.
// Start: dotnet run --project stubs/OnlineService -- --urls http://127.0.0.1:5080 [--data <folder>]
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Linker.OnlineService
{
    /// <summary>
    /// Starts the stand-in of the online service on the addresses given with --urls.
    /// </summary>
    public static class Program
    {
        #region Start

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the service with its routes; the sync records go to the folder given with --data,
        /// else to a new temporary folder.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            // The client's models are PascalCase, so the replies keep the property names as they are.
            builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);

            WebApplication app = builder.Build();
            string strDataPath = app.Configuration["data"] ?? Directory.CreateTempSubdirectory("linker-online-").FullName;

            AccountService accounts = new AccountService(new TokenIssuer(60), app.Logger);
            BucketService buckets = new BucketService(accounts, strDataPath);

            accounts.Map(app);
            buckets.Map(app);
            new SyncService(buckets, strDataPath).Map(app);

            app.Logger.LogInformation("Sync records are kept in {DataPath}", strDataPath);

            return app;
        }

        #endregion
    }
}
