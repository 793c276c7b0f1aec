using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Linker.Engine.Document;
using Linker.Engine.Document.FileCache;
using Linker.Engine.Interfaces;
using Linker.Engine.Services;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.Service;
using Xunit;

namespace Linker.Tests.Engine
{
    /// <summary>
    /// Engine tests share the application zone and the landing zone, so they run one at a time
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The zone as the program's boot registers its non-WPF services (BootStrapBase, BootStrapLinker),
    /// with the user's and temporary folders in a temporary folder
    /// </summary>
    public static class EngineZone
    {
        public class TestProduct : AppProductService
        {
            public override StartupType StartupMode => StartupType.Cli;
            public override string ProductCode => "LINKR";
            public override string LicenseRolesRequired => "PRO_FULL,LITE";
            public override string GetAboutText() => string.Empty;
        }

        public static readonly string Root = Directory.CreateTempSubdirectory("linker-engine-").FullName;

        static EngineZone()
        {
            Environment.SetEnvironmentVariable("HOME", Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, ".config"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Root, "tmp"));
            Directory.CreateDirectory(Path.Combine(Root, "tmp"));

            ServiceRegistry services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, TestProduct>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
            services.RegisterService<ILinkerIdentityService, LinkerIdentityService>(false);
            LocalFileHandle.CacheDirectory = EnvironmentService.MakeApplicationTempDirectory("Cache");
        }

        public static IAppEnvironmentService EnvironmentService => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        /// <summary>
        /// A new document file path in its own folder
        /// </summary>
        public static string NewPath(string strName = "doc.linker")
        {
            return Path.Combine(Directory.CreateTempSubdirectory("doc-").FullName, strName);
        }

        /// <summary>
        /// The window's thread: completions posted to it run on it, one after the other, while it waits
        /// </summary>
        private sealed class WindowContext : SynchronizationContext
        {
            private readonly BlockingCollection<(SendOrPostCallback, object)> _queuePosted = new BlockingCollection<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => _queuePosted.Add((d, state));

            public void RunUntil(Func<bool> funcDone)
            {
                Stopwatch watch = Stopwatch.StartNew();
                while (!funcDone())
                {
                    int intLeft = 30000 - (int)watch.ElapsedMilliseconds;
                    (SendOrPostCallback, object) posted = default;
                    Assert.True(intLeft > 0 && _queuePosted.TryTake(out posted, intLeft), "the job did not complete");
                    posted.Item1(posted.Item2);
                }
            }
        }

        /// <summary>
        /// Makes the calling thread the window's thread, as the thread that opens the documents
        /// </summary>
        public static void StartOnWindow()
        {
            GetWindow();
        }

        private static WindowContext GetWindow()
        {
            if (SynchronizationContext.Current is WindowContext contextHeld)
                return contextHeld;
            WindowContext context = new WindowContext();
            SynchronizationContext.SetSynchronizationContext(context);
            return context;
        }

        /// <summary>
        /// Runs a job the way the window does: started on the window's thread, its completion posted
        /// back to it; waits for it and throws the job's error
        /// </summary>
        public static T Run<T>(Func<Action<ITracker<T>>, ITracker<T>> funcStart)
        {
            WindowContext context = GetWindow();
            ITracker<T> finished = null;
            funcStart(tracker => finished = tracker);
            context.RunUntil(() => finished != null);
            Exception error = finished.GetType().GetProperty("Error")?.GetValue(finished) as Exception;
            if (error != null)
                throw new Exception("job failed", error);
            return finished.Result;
        }

        /// <summary>
        /// Joins the document's update jobs as the main window does: a finished job whose result
        /// changes the number of links asks for a count, from the job's worker
        /// </summary>
        public static void JoinCount(LinkerDocument document)
        {
            document.AsyncUpdate.Processor.TaskComplete += (s, args) =>
            {
                if (args.Tracker.IsSucessful() && args.Tracker.Result is IRefreshResultCount)
                    document.StartFetchLinkCount();
            };
        }

        /// <summary>
        /// Runs the window until the document's count is intCount
        /// </summary>
        public static void WaitCount(LinkerDocument document, int intCount)
        {
            GetWindow().RunUntil(() => document.LinkCount == intCount);
        }

        /// <summary>
        /// Counts the document's links as the window does on opening (or, bFromWorker, from its
        /// task-complete handler on a worker while the window runs on); the count decides LargeStart
        /// and arrives on the window
        /// </summary>
        public static int? FetchCount(LinkerDocument document, bool bFromWorker = false)
        {
            WindowContext context = GetWindow();
            int intCountedOn = 0;
            EventHandler handler = (s, e) => intCountedOn = Environment.CurrentManagedThreadId;
            document.LinkCountChanged += handler;
            if (bFromWorker)
                Task.Run(document.StartFetchLinkCount);
            else
                document.StartFetchLinkCount();
            context.RunUntil(() => intCountedOn != 0);
            document.LinkCountChanged -= handler;
            Assert.Equal(Environment.CurrentManagedThreadId, intCountedOn);
            return document.LinkCount;
        }
    }
}
