using System;
using WelmeLio.Core.Architecture.AsyncWorker.ActionState;
using System.Globalization;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>
    /// Carries one job's parameter and result, its status text and progress, and its run state;
    /// it is also the tracker handed back to the caller that started the job.
    /// </summary>
    public class Monitor<TParam, TResult> : IMonitor, ITracker<TResult>
    {
        #region Constants
        /// <summary>
        /// Token in a message template that the current message replaces.
        /// </summary>
        public const string StatusToken = "<%Status%>";
        #endregion

        #region Fields
        private readonly object _objSync = new object();
        private readonly TParam _tParameter;
        private TResult _tResult;
        private string _strTemplate = StatusToken;
        private string _strMessage = string.Empty;
        private int _intTotal;
        private int _intPosition;
        private bool _bCancelled;
        private bool _bCompleted;
        private Exception _expError;
        private bool _bStarted;
        private DateTime? _dtLastChange = DateTime.UtcNow;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the monitor of a job that runs with the given parameter.
        /// </summary>
        public Monitor(TParam tParameter)
        {
            _tParameter = tParameter;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The parameter the job was started with.
        /// </summary>
        public TParam Parameter
        {
            get { return _tParameter; }
        }

        /// <summary>
        /// The job's result, set by the job while it executes.
        /// </summary>
        public TResult Result
        {
            get { lock (_objSync) return _tResult; }
            set { lock (_objSync) _tResult = value; }
        }

        object ITracker.Result
        {
            get { return Result; }
        }

        /// <summary>
        /// False once the job is cancelled or has completed.
        /// </summary>
        public bool Running
        {
            get { lock (_objSync) return !_bCancelled && !_bCompleted; }
        }

        /// <summary>
        /// The error the job failed with, or null.
        /// </summary>
        public Exception Error
        {
            get { lock (_objSync) return _expError; }
        }
        #endregion

        #region IMonitor
        /// <summary>
        /// Sets the status template; text without the status token is shown as it is.
        /// </summary>
        public void SetMessageTemplate(string strTemplate)
        {
            lock (_objSync) _strTemplate = strTemplate ?? string.Empty;
        }

        /// <summary>
        /// Starts a step with a message and no known total.
        /// </summary>
        public void Initialise(string strMessage)
        {
            Initialise(strMessage, 0);
        }

        /// <summary>
        /// Starts a step with a message and a total; progress restarts at zero.
        /// </summary>
        public void Initialise(string strMessage, int intTotal)
        {
            lock (_objSync)
            {
                _strMessage = strMessage ?? string.Empty;
                _intTotal = Math.Max(0, intTotal);
                _intPosition = 0;
                _dtLastChange = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Reports the position reached in the current step.
        /// </summary>
        public void UpdateProgress(int intPosition)
        {
            lock (_objSync)
            {
                _intPosition = intPosition;
                _dtLastChange = DateTime.UtcNow;
            }
        }
        #endregion

        #region ITracker
        /// <summary>
        /// True once the job has finished, failed or been cancelled and dropped.
        /// </summary>
        public bool IsCompleted()
        {
            lock (_objSync) return _bCompleted;
        }

        /// <summary>
        /// True when the job ran to its end without error and was not cancelled.
        /// </summary>
        public bool IsSucessful()
        {
            lock (_objSync) return _bCompleted && !_bCancelled && _expError == null;
        }

        /// <summary>
        /// Marks the job cancelled; it reports not running from now on, and a queued job is not
        /// executed.
        /// </summary>
        public void Cancel()
        {
            lock (_objSync)
            {
                _bCancelled = true;
                _dtLastChange = DateTime.UtcNow;
            }
        }

        public Status Status
        {
            get
            {
                lock (_objSync)
                {
                    if (_bCancelled)
                        return Status.Cancelled;
                    if (_bCompleted)
                        return _expError == null ? Status.Completed : Status.Failed;
                    return _bStarted ? Status.Running : Status.Waiting;
                }
            }
        }

        public DateTime? LastChange
        {
            get { lock (_objSync) return _dtLastChange; }
        }

        public int TaskPosition
        {
            get { lock (_objSync) return _intPosition; }
        }

        public int TaskSize
        {
            get { lock (_objSync) return _intTotal; }
        }

        /// <summary>
        /// The template with the status token replaced by the message, followed by the progress
        /// when a total is known, e.g. "Folder Copy: Copying (3/10)".
        /// </summary>
        public string GetStatusMessage()
        {
            lock (_objSync)
            {
                string strStatus = _strMessage;
                if (_intTotal > 0)
                    strStatus = string.Format(CultureInfo.InvariantCulture, "{0} ({1}/{2})", _strMessage, _intPosition, _intTotal).TrimStart();

                if (_strTemplate.Contains(StatusToken))
                    return _strTemplate.Replace(StatusToken, strStatus);
                return _strTemplate;
            }
        }
        #endregion

        #region Internal
        internal void Begin()
        {
            lock (_objSync)
            {
                _bStarted = true;
                _dtLastChange = DateTime.UtcNow;
            }
        }

        internal bool Cancelled
        {
            get { lock (_objSync) return _bCancelled; }
        }

        /// <summary>
        /// Marks the job finished, with the error it failed with or null; the processor running
        /// the job calls it before handing the tracker to the completion callback.
        /// </summary>
        public void Complete(Exception expError)
        {
            lock (_objSync)
            {
                _expError = expError;
                _bCompleted = true;
                _dtLastChange = DateTime.UtcNow;
            }
        }
        #endregion
    }
}
