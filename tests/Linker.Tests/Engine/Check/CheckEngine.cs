using System;
using System.IO;
using System.Threading;
using Linker.Engine.Document;
using Linker.Engine.Document.FileCache;
using Linker.Engine.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.Service;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The zone services registered as the program registers them, a temporary user folder, and
    /// documents opened as DocumentMacros opens them
    /// </summary>
    public sealed class CheckEngine : IDisposable
    {
        public sealed class Product : AppProductService
        {
            public override StartupType StartupMode => StartupType.Cli;
            public override string ProductCode => "LINKR-T7";
            public override string LicenseRolesRequired => "PRO_FULL,LITE";
            public override string GetAboutText() => string.Empty;
        }

        public string Folder { get; } = Directory.CreateTempSubdirectory("t7check").FullName;
        public CheckSite Site { get; } = new CheckSite();

        public CheckEngine()
        {
            Environment.SetEnvironmentVariable("HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, ".config"));
            ServiceRegistry services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, Product>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
            services.RegisterService<ILinkerIdentityService, LinkerIdentityService>(false);
            LocalFileHandle.CacheDirectory = services.Locate<IAppEnvironmentService>().MakeApplicationTempDirectory("Cache");
        }

        /// <summary>
        /// A new document in the temporary folder, with a SynchronizationContext for completions
        /// </summary>
        public LinkerDocument CreateDocument()
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return DocumentMacros.CreateDocument(Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".linker"));
        }

        /// <summary>
        /// Waits until the condition holds, failing after the timeout
        /// </summary>
        public static T WaitFor<T>(Func<T> funcValue, Func<T, bool> funcDone, int iTimeoutMs = 15000)
        {
            DateTime dtEnd = DateTime.UtcNow.AddMilliseconds(iTimeoutMs);
            T tValue = funcValue();
            while (!funcDone(tValue))
            {
                Assert.True(DateTime.UtcNow < dtEnd, "Timed out waiting");
                Thread.Sleep(50);
                tValue = funcValue();
            }
            return tValue;
        }

        public void Dispose()
        {
            Site.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Engine check")]
    public class CheckEngineCollection : ICollectionFixture<CheckEngine>
    {
    }
}
