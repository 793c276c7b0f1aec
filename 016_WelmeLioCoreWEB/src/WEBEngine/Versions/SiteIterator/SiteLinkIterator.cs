using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;

namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator
{
    /// <summary>
    /// Follows the links of a start page within its site (the start page's host): each page is
    /// fetched once through the fetch function, handed to the link processor, and the links of
    /// an HTML page on the same host are fetched in turn, up to the page limit. The iterator is
    /// the tracker of the scan; its Result is the link processor.
    /// </summary>
    public class SiteLinkIterator : ITracker
    {
        #region Fields

        private readonly Func<string, Action<ITracker>, ITracker> _funcFetchPage;
        private readonly MIMETypeFileMap _mimeTypeFileMap;
        private readonly ILinkProcessor _linkProcessor;
        private readonly int _intPageLimit;
        private readonly object _objSync = new object();
        private readonly HashSet<string> _setPagesSeen = new HashSet<string>(StringComparer.Ordinal);
        private readonly List<ITracker> _lstFetches = new List<ITracker>();
        private Action<ITracker> _actComplete;
        private string _strHost;
        private int _intPending;
        private int _intPagesDone;
        private volatile bool _bCancelled;
        private volatile bool _bCompleted;
        private long _lngLastChange = DateTime.UtcNow.Ticks;

        #endregion

        #region Constructors

        /// <summary>
        /// funcFetchPage queues the fetch of one page and calls back with its tracker, whose Result
        /// is a text buffer for an HTML page
        /// </summary>
        public SiteLinkIterator(Func<string, Action<ITracker>, ITracker> funcFetchPage, MIMETypeFileMap mimeTypeFileMap, ILinkProcessor linkProcessor, int intPageLimit)
        {
            _funcFetchPage = funcFetchPage;
            _mimeTypeFileMap = mimeTypeFileMap;
            _linkProcessor = linkProcessor;
            _intPageLimit = intPageLimit;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the scan at the start page; actComplete gets this tracker once every page found
        /// has been processed
        /// </summary>
        public ITracker Start(string strStartURL, Action<ITracker> actComplete)
        {
            _actComplete = actComplete;
            _strHost = new Uri(strStartURL, UriKind.Absolute).Host;
            QueuePage(strStartURL, string.Empty);
            return this;
        }

        #endregion

        #region ITracker

        public object Result
        {
            get { return _linkProcessor; }
        }

        public bool IsCompleted()
        {
            return _bCompleted;
        }

        public bool IsSucessful()
        {
            return _bCompleted && !_bCancelled;
        }

        /// <summary>
        /// Stops following links and cancels the fetches under way
        /// </summary>
        public void Cancel()
        {
            _bCancelled = true;
            lock (_objSync)
            {
                _lstFetches.ForEach(tracker => tracker.Cancel());
            }
        }

        /// <summary>
        /// Where the scan stands
        /// </summary>
        public Status Status
        {
            get
            {
                if (_bCancelled)
                    return Status.Cancelled;
                return _bCompleted ? Status.Completed : Status.Running;
            }
        }

        /// <summary>
        /// When the last page was done (UTC)
        /// </summary>
        public DateTime? LastChange
        {
            get { return new DateTime(Interlocked.Read(ref _lngLastChange), DateTimeKind.Utc); }
        }

        /// <summary>
        /// Pages scanned so far
        /// </summary>
        public int TaskPosition
        {
            get { return _intPagesDone; }
        }

        /// <summary>
        /// The most pages the scan takes
        /// </summary>
        public int TaskSize
        {
            get { return _intPageLimit; }
        }

        public string GetStatusMessage()
        {
            return (_bCompleted ? "Scanned " : "Scanning ") + _strHost + ": " + _intPagesDone + " pages";
        }

        #endregion

        #region Implementation

        private bool IsOnSite(string strURL)
        {
            return Uri.TryCreate(strURL, UriKind.Absolute, out Uri uriPage)
                && (uriPage.Scheme == Uri.UriSchemeHttp || uriPage.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uriPage.Host, _strHost, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Queues a page not seen before while the limit allows
        /// </summary>
        private void QueuePage(string strURL, string strName)
        {
            lock (_objSync)
            {
                if (_bCancelled || _setPagesSeen.Count >= _intPageLimit || !_setPagesSeen.Add(strURL))
                {
                    return;
                }
                Interlocked.Increment(ref _intPending);
            }
            ITracker tracker = _funcFetchPage(strURL, trackerDone => PageFetched(trackerDone, strName));
            lock (_objSync)
            {
                if (!tracker.IsCompleted())
                {
                    _lstFetches.Add(tracker);
                }
            }
        }

        /// <summary>
        /// Runs on a fetch thread: a page still on the site after redirects goes to the processor,
        /// its links on the site are queued, and the last page to finish completes the scan
        /// </summary>
        private void PageFetched(ITracker tracker, string strName)
        {
            IResultBase resultPage = tracker.Result as IResultBase;
            lock (_objSync)
            {
                _lstFetches.Remove(tracker);
                if (resultPage != null && !_bCancelled && IsOnSite(resultPage.ResponseURL))
                {
                    _linkProcessor.ProcessPage(resultPage, strName);
                    _intPagesDone++;
                    Interlocked.Exchange(ref _lngLastChange, DateTime.UtcNow.Ticks);
                }
            }

            ResultFetchTextBuffer resultText = resultPage as ResultFetchTextBuffer;
            if (resultText != null && !_bCancelled && IsOnSite(resultText.ResponseURL))
            {
                ResourceExtractorLink extractor = new ResourceExtractorLink(_mimeTypeFileMap, true, URLHelper.FilterSpecialLink) { BaseAddress = resultText.ResponseURL };
                using (StringReader reader = new StringReader(resultText.TextBuffer.ToString()))
                {
                    new HTMLParser().ProcessSource(reader, extractor, () => !_bCancelled);
                }
                foreach (Link link in extractor.Links)
                {
                    if (IsOnSite(link.PageURL))
                    {
                        QueuePage(link.PageURL, link.Name);
                    }
                }
            }
            (resultPage as IDisposable)?.Dispose();

            if (Interlocked.Decrement(ref _intPending) == 0)
            {
                _bCompleted = true;
                _actComplete?.Invoke(this);
            }
        }

        #endregion
    }
}
