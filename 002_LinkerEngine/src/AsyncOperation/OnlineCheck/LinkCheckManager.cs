/*
 * Runs background link checking on top of ResourceFetchManager by queuing page-check and
 * icon-download fetch tasks. Callers can queue work directly through CheckPage, CheckPages,
 * DownloadIcon and DownloadIcons. The worker's OnIdle callback pulls batches of links from
 * storage, in priority order, while their check windows are open, and returns how long to sleep
 * before the next pass. Finished tasks raise LinkChecked and report their response status to the
 * traffic monitor. Settings shared between callers and the worker are read and written under
 * SyncObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineCheck.Events;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Engine.AsyncOperation.OnlineCheck.Factory;
using Linker.Engine.AsyncOperation.OnlineCheck.Result;
using Linker.Engine.Document;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEBEngine.Helper;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using WelmeLio.Core.WEBEngine.Versions.ResourceFetch;

namespace Linker.Engine.AsyncOperation.OnlineCheck
{
    /// <summary>
    /// Worker settings are set from outside through the locked properties and read by OnIdle on the
    /// executor's idle pass.
    /// </summary>
    public class LinkCheckManager : ResourceFetchManager
    {
        #region Fields

        /// <summary>
        /// Passed into every queued task's parameters so results can be written back to the
        /// document. Its pending task count also slows or pauses automatic batching.
        /// </summary>
        private readonly AsyncExchangeUpdate _exchangeUpdate;
        /// <summary>
        /// The storage instance returned by Clone, used for every unchecked, stale and oldest-check
        /// query and for marking batches as loading.
        /// </summary>
        private readonly IWebLynxStorage     _linkerStorage;
        /// <summary>
        /// Drives the online/offline decision before anything is queued, and collects the status of
        /// every finished task.
        /// </summary>
        private readonly ITrafficMonitorService _trafficMonitor;
        private event LinkChangedEventDelegate _eventLinkChecked;
        private          CheckWindow         _checkWindowNew = new CheckWindow();
        /// <summary>
        /// Age after which a checked link is due again in the background pass. The default is 15
        /// days, and the setter enforces at least one day.
        /// </summary>
        private          TimeSpan            _timeLapseCheckBG = TimeSpan.FromDays(15);
        private          CheckWindow         _checkWindowBG = new CheckWindow();
        /// <summary>
        /// Copied into each new PageInfoParams when the task is queued, so a change affects only
        /// tasks queued afterwards.
        /// </summary>
        private          bool                _includeContent = true;
        private          bool                _bEnableLinkCheckNew;
        private          bool                _bEnableLinkCheckBG;
        private          bool                _bEnableDownloadIcons;
        private          Guid?               _guidCurrentFolder;
        /// <summary>
        /// Set when the current folder changes and cleared after the next new-link pass. That lets
        /// exactly one folder query include invalid links.
        /// </summary>
        private          bool                _includeInvalidLinks;

        #endregion // Fields

        #region Constructors

        /// <summary>
        /// The base class receives the result factory and the application's MIME types, which are
        /// null when no IAppMIMEService is registered.
        /// </summary>
        internal LinkCheckManager(LinkerDocument linkerDocument) : base(
            new LinkCheckResultFactory(),
            ZoneApplication.Current.Services.FindFirst<IAppMIMEService>()?.MimeTypes)
        {
            _exchangeUpdate = linkerDocument.AsyncUpdate;
            _linkerStorage  = linkerDocument.LinkerStorage.Clone();
            _trafficMonitor = ZoneApplication.Current.Services.Locate<ITrafficMonitorService>();

            // A landing-zone document uses 2 threads. Any other document uses the core count with
            // a floor of 4, so 2 cores give 4 threads and 12 cores give 12.
            Executor.RequiredThreads = linkerDocument.LandingZone
                ? 2
                : Math.Max(4, Environment.ProcessorCount);
            Executor.ThreadPriority = System.Threading.ThreadPriority.Lowest;
            AutoStop                = false;
        }

        #endregion // Constructors

        #region Destructor

        protected override void DisposeObject(bool bDisposing)
        {
            base.DisposeObject(bDisposing);
        }

        #endregion // Destructor

        #region Properties

        public Guid? CurrentFolderID
        {
            get
            {
                lock (SyncObject)
                    return _guidCurrentFolder;
            }
            set
            {
                lock (SyncObject)
                {
                    // Setting the same folder again does nothing, so the one-time inclusion of
                    // invalid links is not re-armed and the worker is not woken.
                    if (Equals(_guidCurrentFolder, value))
                        return;
                    _guidCurrentFolder = value;
                    // The worker is woken so the new folder's links are picked up without waiting
                    // out the current idle delay.
                    _includeInvalidLinks = true;
                    Thread_Wake();
                }
            }
        }

        public bool LinkCheckNewEnabled
        {
            get
            {
                lock (SyncObject)
                    return _bEnableLinkCheckNew;
            }
            set
            {
                lock (SyncObject)
                {
                    if (Equals(_bEnableLinkCheckNew, value))
                        return;
                    _bEnableLinkCheckNew = value;
                }
            }
        }

        public CheckWindow CheckWindowNew
        {
            get
            {
                lock (SyncObject)
                    return _checkWindowNew;
            }
            set
            {
                lock (SyncObject)
                {
                    if (Equals(_checkWindowNew, value))
                        return;
                    _checkWindowNew = value;
                }
            }
        }

        public bool LinkCheckBackgroundEnabled
        {
            get
            {
                lock (SyncObject)
                    return _bEnableLinkCheckBG;
            }
            set
            {
                lock (SyncObject)
                {
                    if (Equals(_bEnableLinkCheckBG, value))
                        return;
                    _bEnableLinkCheckBG = value;
                }
            }
        }

        public TimeSpan LinkCheckBackgroundLapse
        {
            get
            {
                lock (SyncObject)
                    return _timeLapseCheckBG;
            }
            set
            {
                lock (SyncObject)
                {
                    // Values under one day are raised to one day, so 6 hours is stored as 1 day.
                    value = value < TimeSpan.FromDays(1) ? TimeSpan.FromDays(1) : value;
                    if (Equals(_timeLapseCheckBG, value))
                        return;
                    _timeLapseCheckBG = value;
                }
            }
        }

        public CheckWindow CheckWindowBackground
        {
            get
            {
                lock (SyncObject)
                    return _checkWindowBG;
            }
            set
            {
                lock (SyncObject)
                {
                    if (Equals(_checkWindowBG, value))
                        return;
                    _checkWindowBG = value;
                }
            }
        }

        public bool IconDownloadEnabled
        {
            get
            {
                lock(SyncObject)
                    return _bEnableDownloadIcons;
            }
            set
            {
                lock(SyncObject)
                {
                    if (Equals(_bEnableDownloadIcons, value))
                        return;
                    _bEnableDownloadIcons = value;
                }
            }
        }

        public bool IncludeContent
        {
            get
            {
                lock (SyncObject)
                    return _includeContent;
            }
            set
            {
                lock (SyncObject)
                {
                    if (Equals(_includeContent, value))
                        return;
                    _includeContent = value;
                }
            }
        }

        #endregion //Properties

        #region Methods

        public void StartService(bool start)
        {
            if (start)
                Thread_Start();
            else
                Thread_Stop();
        }

        public void WakeService()
        {
            Thread_Wake();
        }

        public event LinkChangedEventDelegate LinkChecked
        {
            add
            {
                lock (SyncObject)
                    _eventLinkChecked += value;
            }
            remove
            {
                lock (SyncObject)
                    _eventLinkChecked -= value;
            }
        }

        /// <summary>
        /// The delegate is copied under the lock and invoked outside it, so handlers run without
        /// holding SyncObject.
        /// </summary>
        protected internal virtual void OnLinkChecked(string strLinkURL)
        {
            LinkChangedEventDelegate eventHandler;

            lock (SyncObject)
                eventHandler = _eventLinkChecked;

            eventHandler?.Invoke(this, new LinkChangedEventEventArgs(strLinkURL));
        }

        /// <summary>
        /// Queues the check when automatic checking of new links is on or the call is manual.
        /// bOverwrite travels to the task's parameters.
        /// </summary>
        public void CheckPage(string strLinkURL, bool bManual, bool bOverwrite)
        {
            if(LinkCheckNewEnabled
               | bManual)
                _CheckPage(strLinkURL, bOverwrite);
        }

        public void CheckPages(
            IEnumerable<string> enumLinkURLs,
            bool             bManual,
            bool             bOverwrite)
        {
            if(LinkCheckNewEnabled
               | bManual)
                _CheckPages(enumLinkURLs, bOverwrite);
        }

        public void DownloadIcon(string strIconURL, bool bManual)
        {
            if (IconDownloadEnabled
                | bManual)
                _DownloadIcon(strIconURL);
        }

        public void DownloadIcons(IEnumerable<string> enumIconURLs, bool bManual)
        {
            if (IconDownloadEnabled
                | bManual)
                _DownloadIcons(enumIconURLs);
        }


        protected override void OnCallerStarting()
        {
            base.OnCallerStarting();
        }

        /// <summary>
        /// Runs on each idle pass and returns the wait in milliseconds. The default wait is the
        /// base result times 200.
        /// </summary>
        protected override int OnIdle()
        {
            var iNumberOfUpdates = _exchangeUpdate?.Processor?.TaskCount ?? 0;
            var iWaitTimeMs = base.OnIdle() * 200;

            // With no connection the queue is emptied and the worker retries after one second,
            // whatever the other settings say.
            if (TrafficMonitorHelper.HaveConnection(_trafficMonitor, true) == false)
            {
                Task_List.Clear();
                return 1000;
            }

            try
            {
                // New batches are only taken when no document updates are pending and under 75% of
                // the executor's threads are busy.
                if (iNumberOfUpdates == 0
                    && Executor.PercentUsedThreads() < 0.75m)
                {
                    List<LinkURL> lstULRs = null;

                    if (LinkCheckNewEnabled
                        && _checkWindowNew.InWindow())
                    {
                        // The current folder's unchecked links are tried first, and the global
                        // unchecked list is the fallback when the folder has none.
                        if (_guidCurrentFolder != null)
                        {
                            lstULRs = _linkerStorage.GetUncheckedFolderLinks(_guidCurrentFolder.Value, _includeInvalidLinks).ToList();
                            lstULRs = lstULRs.Count == 0 ? null : lstULRs;
                        }

                        if (lstULRs == null)
                        {
                            lstULRs = _linkerStorage.GetUncheckedLinks().ToList();
                            lstULRs = lstULRs.Count == 0 ? null : lstULRs;
                        }

                        // Cleared on every new-link pass, even if the folder query returned
                        // nothing.
                        _includeInvalidLinks = false;
                    }

                    // The background pass runs only when the new-link pass found nothing, and
                    // fetches links last checked longer ago than the lapse.
                    if (lstULRs == null
                        && LinkCheckBackgroundEnabled
                        && _checkWindowBG.InWindow())
                    {
                        lstULRs = _linkerStorage.GetLinksToCheck(LinkCheckBackgroundLapse).ToList();
                        lstULRs = lstULRs.Count == 0 ? null : lstULRs;
                    }

                    if (lstULRs != null)
                    {
                        // Links are marked as loading before queuing. They are queued without
                        // overwrite, unlike a manual call that asks for it.
                        _linkerStorage.SetLoadingStatus(lstULRs);
                        _CheckPages(lstULRs.Select(l => l.URL), false);
                    }
                    else
                    {
                        // With nothing to do, the wait becomes the shortest of three spans: until
                        // the oldest check falls due, until the background window next opens, and
                        // until the new-link window next opens.
                        var timeOldestCheck = TimeSpan.MaxValue;
                        if (LinkCheckBackgroundEnabled)
                        {
                            DateTime? dtOldestCheck = _linkerStorage.GetOldestCheck();
                            // The result is the oldest check time plus the lapse, minus now. With
                            // a 15-day lapse and an oldest check 14 days ago, that is 1 day.
                            if (dtOldestCheck != null) timeOldestCheck = dtOldestCheck.Value - (DateTime.Now - LinkCheckBackgroundLapse);

                            var timeToBackgroundStart = _checkWindowBG.TimeToNextStart();
                            timeOldestCheck = timeOldestCheck < timeToBackgroundStart ? timeOldestCheck : timeToBackgroundStart;
                        }

                        var timeToClickCheckStart = _checkWindowNew.TimeToNextStart();
                        timeOldestCheck = timeOldestCheck < timeToClickCheckStart ? timeOldestCheck : timeToClickCheckStart;

                        // If every span stayed at MaxValue, the default wait is kept. Otherwise
                        // the wait is that span, but at least 500 ms.
                        if (timeOldestCheck < TimeSpan.MaxValue)
                        {
                            iWaitTimeMs = (int)timeOldestCheck.TotalMilliseconds;
                            iWaitTimeMs = Math.Max(iWaitTimeMs, 500);
                        }
                    }
                }
            }
            catch (Exception expError)
            {
                // A failing storage query is logged and the pass ends with whatever wait had been
                // set so far.
                AppLog.Output.WriteError("Back ground check", expError);
            }

            // Pending updates override any wait computed above: 500 ms plus 100 ms per update,
            // capped at 3000 ms. For example, 10 updates give 1500 ms, and 25 or more give 3000
            // ms.
            if (iNumberOfUpdates > 0)
                iWaitTimeMs = Math.Min(500 + iNumberOfUpdates * 100, 3000);

            return iWaitTimeMs;
        }

        /// <summary>
        /// A page analysis result raises LinkChecked with its URL. Error results report their
        /// status, and all other results report Ok.
        /// </summary>
        protected override void OnTaskComplete(ISiteFetchTask task)
        {
            if(task.Result is ResultPageAnalysis result)
                OnLinkChecked(result.URL);

            if (task.Result is ResultError error)
            {
                // When the traffic monitor's LogStatus returns true for the error status, the
                // worker is woken for an immediate idle pass.
                if (TrafficMonitorHelper.LogStatus(_trafficMonitor, error.Status))
                    Thread_Wake();
            }
            else
                TrafficMonitorHelper.LogStatus(_trafficMonitor, ResponseStatus.Ok);

            base.OnTaskComplete(task);
        }

        protected override void OnThreadStopped(bool bIntended)
        {
            base.OnThreadStopped(bIntended);
        }

        /// <summary>
        /// Does nothing while offline. Otherwise it drops any queued page check for the same URL
        /// before queuing a fresh one, so the new overwrite setting replaces the old.
        /// </summary>
        void _CheckPage(string strLinkURL, bool bOverwrite)
        {
            if (TrafficMonitorHelper.HaveConnection(_trafficMonitor) == false)
                return;

            Task_List.RemoveAll(t => _FilterPageCheck(t, strLinkURL));

            QueueFetchTask(
                strLinkURL,
                new PageInfoParams(IncludeContent, bOverwrite, _exchangeUpdate), true);
        }

        /// <summary>
        /// Same replace-then-queue step as _CheckPage, run per URL. The connection is checked once
        /// for the whole sequence.
        /// </summary>
        void _CheckPages(IEnumerable<string> enumLinkURLs, bool bOverwrite)
        {
            if (TrafficMonitorHelper.HaveConnection(_trafficMonitor) == false)
                return;

            foreach (var linkUrL in enumLinkURLs)
            {
                Task_List.RemoveAll(t => _FilterPageCheck(t, linkUrL));

                QueueFetchTask(
                    linkUrL,
                    new PageInfoParams(IncludeContent, bOverwrite, _exchangeUpdate), true);
            }
        }

        /// <summary>
        /// Replaces any queued icon download for the same URL. Page checks for that URL are left
        /// alone.
        /// </summary>
        void _DownloadIcon(string strIconURL)
        {
            if (TrafficMonitorHelper.HaveConnection(_trafficMonitor) == false)
                return;

            Task_List.RemoveAll(t => _FilterIconCheck(t, strIconURL));
            QueueFetchTask(strIconURL, new IconInfoParams(_exchangeUpdate), false);
        }

        void _DownloadIcons(IEnumerable<string> enumIconURLs)
        {
            if (TrafficMonitorHelper.HaveConnection(_trafficMonitor) == false)
                return;

            foreach (var iconUrL in enumIconURLs)
            {
                Task_List.RemoveAll(t => _FilterIconCheck(t, iconUrL));

                QueueFetchTask(
                    iconUrL,
                    new IconInfoParams(_exchangeUpdate), false);
            }
        }

        /// <summary>
        /// Matches only page-check tasks whose URL equals the given one exactly, with
        /// case-sensitive ordinal comparison.
        /// </summary>
        bool _FilterPageCheck(ISiteFetchTask fetchTask, string strLinkURL)
        {
            return fetchTask.Params is PageInfoParams
               && string.Compare(fetchTask.TaskUrl, strLinkURL, StringComparison.Ordinal) == 0;
        }

        bool _FilterIconCheck(ISiteFetchTask fetchTask, string strLinkURL)
        {
            return fetchTask.Params is IconInfoParams
               && string.Compare(fetchTask.TaskUrl, strLinkURL, StringComparison.Ordinal) == 0;
        }

        #endregion // Methods
    }
}
