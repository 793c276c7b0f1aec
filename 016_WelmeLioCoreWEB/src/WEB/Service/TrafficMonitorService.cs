/*
 * Tracks whether the internet is reachable from the outcomes of requests. Status, the failure
 * count and the last-check time share one lock. LogStatus and LogError feed outcomes in, and
 * HaveConnection gates new requests while disconnected. Every change goes through SetStatus, which
 * raises StatusChanged.
 */
using System;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;

namespace WelmeLio.Core.WEB.Service
{
    /// <summary>
    /// Any answer from a server means Connected; a run of transport failures (no name
    /// resolution, no connection, no answer) means Disconnected. While disconnected the network is
    /// looked at again at most every RetryInterval, or at once when asked with force, and a
    /// network that is up again makes the status Unknown so requests are tried again.
    /// </summary>
    public class TrafficMonitorService : ITrafficMonitorService
    {
        #region Fields

        /// <summary>
        /// The number of transport failures in a row that count as a lost connection
        /// </summary>
        public const int FailureLimit = 3;

        /// <summary>
        /// Without force, HaveConnection keeps answering false for this long after a status change
        /// or a network check.
        /// </summary>
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(30);

        private readonly object _objSync = new object();
        private InternetStatus _status = InternetStatus.Unknown;
        /// <summary>
        /// Failures in a row, reset by any answer and by a network found up again.
        /// </summary>
        private int _iFailures;
        /// <summary>
        /// Stamped on each status change and each network check; the retry wait counts from it.
        /// </summary>
        private DateTime _dtLastCheck = DateTime.MinValue;

        #endregion

        #region Properties

        public InternetStatus Status
        {
            get
            {
                lock (_objSync)
                    return _status;
            }
        }

        public event EventHandler StatusChanged;

        #endregion

        #region Methods

        public bool LogStatus(ResponseStatus responseStatus)
        {
            switch (responseStatus)
            {
                // Cancellation says nothing about the network, so it neither counts as a failure
                // nor resets the run.
                case ResponseStatus.Cancelled:
                case ResponseStatus.Cancelling:
                    return false;
                case ResponseStatus.NameOrAddressFailure:
                case ResponseStatus.ConnectionClosed:
                case ResponseStatus.NoResponse:
                case ResponseStatus.TimedOut:
                    // The first two failures return false; the third calls SetStatus(Disconnected)
                    // and returns true. Later failures return false because the status is already
                    // Disconnected.
                    lock (_objSync)
                    {
                        _iFailures++;
                        if (_iFailures < FailureLimit)
                        {
                            return false;
                        }
                    }
                    return SetStatus(InternetStatus.Disconnected);
                // Any other status ends the run, so two failures, an answer and then two more
                // failures never disconnect.
                default:
                    lock (_objSync)
                        _iFailures = 0;
                    return SetStatus(InternetStatus.Connected);
            }
        }

        public bool LogError(Exception expError)
        {
            // Walks the exception and its inner exceptions. The first socket error, timeout or
            // HttpRequestException without an HTTP status counts as one NoResponse failure.
            // Otherwise nothing is recorded.
            Exception expInner = expError;
            while (expInner != null)
            {
                if (expInner is SocketException || expInner is HttpRequestException { StatusCode: null } || expInner is TimeoutException)
                {
                    return LogStatus(ResponseStatus.NoResponse);
                }
                expInner = expInner.InnerException;
            }
            return false;
        }

        public bool HaveConnection(bool bForce)
        {
            lock (_objSync)
            {
                if (_status != InternetStatus.Disconnected)
                {
                    return true;
                }
                if (!bForce && DateTime.UtcNow - _dtLastCheck < RetryInterval)
                {
                    return false;
                }
                // Stamped under the lock before the slow check, so other callers within the
                // interval get false instead of checking too.
                _dtLastCheck = DateTime.UtcNow;
            }
            // This check runs outside the lock. If the network is up, the call returns true even
            // when another caller has already reset the status.
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                lock (_objSync)
                    _iFailures = 0;
                SetStatus(InternetStatus.Unknown);
                return true;
            }
            return false;
        }

        #endregion

        #region Implementation

        private bool SetStatus(InternetStatus status)
        {
            // Setting the current status again returns false and raises no event.
            lock (_objSync)
            {
                if (_status == status)
                {
                    return false;
                }
                _status = status;
                _dtLastCheck = DateTime.UtcNow;
            }
            // Raised after the lock is released, so handlers run without holding it.
            StatusChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        #endregion
    }
}
