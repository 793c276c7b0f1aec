/*
 * One queued fetch, which is also the tracker the caller polls and receives in its callback. The
 * manager's executor calls Execute, which runs the manager's Fetch and stores the result. The
 * state moves from queued to executing to completed, and the time of each change is recorded.
 * Status, progress and message are all worked out from that state, the cancel token and the type
 * of the result. Fields that threads share are read and written through Volatile.
 */
using System;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.ResourceFetch
{
    /// <summary>
    /// One queued fetch; it is also the tracker handed back to the caller
    /// </summary>
    public class SiteFetchTask : ISiteFetchTask, ITracker
    {
        #region Fields

        private readonly string _strTaskUrl;
        private readonly object _objParams;
        private readonly Action<ITracker> _actComplete;
        private readonly CancellationTokenSource _ctsCancel = new CancellationTokenSource();
        private object _objResult;
        private int _iState;
        /// <summary>
        /// This starts at construction time, so LastChange of a waiting task is when it was queued.
        /// </summary>
        private long _lngLastChange = DateTime.UtcNow.Ticks;

        /// <summary>
        /// The state only moves forward, from 0 to 1 to 2; no code sets it back.
        /// </summary>
        private const int StateQueued = 0;
        private const int StateExecuting = 1;
        private const int StateCompleted = 2;

        #endregion

        #region Constructors

        internal SiteFetchTask(string strTaskUrl, object objParams, Action<ITracker> actComplete)
        {
            _strTaskUrl = strTaskUrl;
            _objParams = objParams;
            _actComplete = actComplete;
        }

        #endregion

        #region Properties

        public string TaskUrl
        {
            get { return _strTaskUrl; }
        }

        public object Params
        {
            get { return _objParams; }
        }

        public object Result
        {
            get { return Volatile.Read(ref _objResult); }
        }

        internal CancellationToken CancelToken
        {
            get { return _ctsCancel.Token; }
        }

        #endregion

        #region ITask

        public bool IsExecuting()
        {
            return Volatile.Read(ref _iState) == StateExecuting;
        }

        public void Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            // The task is marked executing before the fetch starts, so IsExecuting is true for the
            // whole of the network work.
            Volatile.Write(ref _iState, StateExecuting);
            Volatile.Write(ref _lngLastChange, DateTime.UtcNow.Ticks);
            try
            {
                // The result is written before the finally block marks the task completed. A
                // Volatile.Read that sees StateCompleted will therefore see this result too.
                Volatile.Write(ref _objResult, ((ResourceFetchManager)tmManager).Fetch(this));
            }
            finally
            {
                // This runs in finally, so the task counts as completed even when Fetch throws.
                Volatile.Write(ref _iState, StateCompleted);
                Volatile.Write(ref _lngLastChange, DateTime.UtcNow.Ticks);
            }
        }

        public void Abandon()
        {
            // Abandoning only requests cancellation. Fetch links this token with its timeout, and
            // it reports Cancelled when this token is set.
            Cancel();
        }

        #endregion

        #region ITracker

        public bool IsCompleted()
        {
            return Volatile.Read(ref _iState) == StateCompleted;
        }

        public bool IsSucessful()
        {
            // Success means the task is completed and its result is not an error result; any other
            // result type counts as success.
            return IsCompleted() && !(Result is ResultError);
        }

        public void Cancel()
        {
            _ctsCancel.Cancel();
        }

        /// <summary>
        /// Where the fetch stands
        /// </summary>
        public Status Status
        {
            get
            {
                // Completion is checked first, so a cancel requested after the fetch ended still
                // shows Completed or Failed. A task cancelled before it finished shows Cancelled
                // until the task completes.
                if (IsCompleted())
                    return IsSucessful() ? Status.Completed : Status.Failed;
                if (_ctsCancel.IsCancellationRequested)
                    return Status.Cancelled;
                return IsExecuting() ? Status.Running : Status.Waiting;
            }
        }

        /// <summary>
        /// When the fetch was queued, began or ended (UTC)
        /// </summary>
        public DateTime? LastChange
        {
            get { return new DateTime(Volatile.Read(ref _lngLastChange), DateTimeKind.Utc); }
        }

        /// <summary>
        /// A fetch is one step: 1 once done
        /// </summary>
        public int TaskPosition
        {
            get { return IsCompleted() ? 1 : 0; }
        }

        /// <summary>
        /// A fetch is one step
        /// </summary>
        public int TaskSize
        {
            get { return 1; }
        }

        public string GetStatusMessage()
        {
            if (!IsCompleted())
            {
                // Before completion the message depends only on whether the fetch has started.
                return (IsExecuting() ? "Fetching '" : "Queued '") + _strTaskUrl + "'";
            }
            ResultError resultError = Result as ResultError;
            return resultError == null
                ? "Fetched '" + _strTaskUrl + "'"
                : "Failed '" + _strTaskUrl + "': " + resultError.Status;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Hands the finished task to the caller's callback
        /// </summary>
        internal void ReportComplete()
        {
            // The manager's OnTaskComplete calls this on the executor thread; the callback is
            // optional.
            _actComplete?.Invoke(this);
        }

        #endregion
    }
}
