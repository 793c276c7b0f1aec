/*
 * Queues web fetches of five kinds and reports the response status of each finished fetch to the
 * traffic monitor service. Every public Fetch method wraps the URL in an AquisitionParams tagged
 * with its kind and the shared MIME map, and queues it through the base ResourceFetchManager. It
 * then starts the worker so the task is processed. The tag later reaches AquisitionResultFactory,
 * which picks the result class from it. On completion, OnTaskComplete logs the status before
 * handing the task back to the base class.
 */
using System;
using System.Threading;
using Linker.Engine.AsyncOperation.OnlineAquisition.Extras;
using Linker.Engine.AsyncOperation.OnlineAquisition.Factory;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine;
using WelmeLio.Core.WEBEngine.Helper;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;

namespace Linker.Engine.AsyncOperation.OnlineAquisition
{
    public class AquisitionManager : ResourceFetchManager
    {
        private readonly ITrafficMonitorService _trafficMonitor;

        /// <summary>
        /// The MIME map comes from the first registered IAppMIMEService; if none is found, the
        /// null-conditional passes null as the map. The traffic monitor is located once here and
        /// reused for every completed task.
        /// </summary>
        public AquisitionManager()
            : base(
                new AquisitionResultFactory(),
                WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.FindFirst<IAppMIMEService>()?.MimeTypes)
        {
            _trafficMonitor = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();
            Executor.RequiredThreads = 2;
            Executor.ThreadPriority = ThreadPriority.BelowNormal;
        }

        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        /// <summary>
        /// Each Fetch method follows one pattern: it queues with its own kind, calls Thread_Start
        /// so the worker picks the task up, and returns the tracker from the queue call so the
        /// caller can follow that fetch. Page asks for the plain text of an HTML page.
        /// </summary>
        public ITracker FetchPage(string strLinkURL, Action<ITracker> actComplete)
        {
            ITracker tracker = QueueFetchTask(strLinkURL, new AquisitionParams(AquisitionParams.Type.Page, MIMETypes), actComplete, true);
            Thread_Start();
            return tracker;
        }
        
        public ITracker FetchDisplayPage(string strLinkURL, Action<ITracker> actComplete)
        {
            ITracker tracker = QueueFetchTask(strLinkURL, new AquisitionParams(AquisitionParams.Type.PageDisplay, MIMETypes), actComplete, true);
            Thread_Start();
            return tracker;
        }

        public ITracker FetchImage(string strLinkURL, Action<ITracker> actComplete)
        {
            ITracker tracker = QueueFetchTask(strLinkURL, new AquisitionParams(AquisitionParams.Type.Image, MIMETypes), actComplete, true);
            Thread_Start();
            return tracker;
        }

        public ITracker FetchAnalysis(string strLinkURL, Action<ITracker> actComplete)
        {
            ITracker tracker = QueueFetchTask(strLinkURL, new AquisitionParams(AquisitionParams.Type.Analysis, MIMETypes), actComplete, true);
            Thread_Start();
            return tracker;
        }

        public ITracker FetchPageLinks(string strLinkURL, Action<ITracker> actComplete)
        {
            ITracker tracker = QueueFetchTask(strLinkURL, new AquisitionParams(AquisitionParams.Type.Links, MIMETypes), actComplete, true);
            Thread_Start();
            return tracker;
        }

        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            // Only error outcomes carry a ResultError. For any other result the as-cast yields
            // null, so status 0 is logged. An error result logs its own Status value, while a
            // normal fetch logs 0.
            ResultError aError = task.Result as ResultError;
            TrafficMonitorHelper.LogStatus(_trafficMonitor, aError?.Status ?? 0);

            base.OnTaskComplete(task);
        }
    }
}
