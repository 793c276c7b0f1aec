using System;
using System.Threading;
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
            Volatile.Write(ref _iState, StateExecuting);
            try
            {
                Volatile.Write(ref _objResult, ((ResourceFetchManager)tmManager).Fetch(this));
            }
            finally
            {
                Volatile.Write(ref _iState, StateCompleted);
            }
        }

        public void Abandon()
        {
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
            return IsCompleted() && !(Result is ResultError);
        }

        public void Cancel()
        {
            _ctsCancel.Cancel();
        }

        public string GetStatusMessage()
        {
            if (!IsCompleted())
            {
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
            _actComplete?.Invoke(this);
        }

        #endregion
    }
}
