using System;
using WelmeLio.Core.WEB.Extensions;

namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>
    /// Judges from the outcome of the application's web requests whether the internet can be
    /// reached
    /// </summary>
    public interface ITrafficMonitorService
    {
        InternetStatus Status { get; }

        event EventHandler StatusChanged;

        /// <summary>
        /// Records the outcome of a request; true when this changed the status
        /// </summary>
        bool LogStatus(ResponseStatus responseStatus);

        /// <summary>
        /// Records a request that failed with an exception; true when this changed the status
        /// </summary>
        bool LogError(Exception expError);

        /// <summary>
        /// False while the connection is known to be down. bForce looks again at the network at
        /// once instead of waiting for the retry interval.
        /// </summary>
        bool HaveConnection(bool bForce);
    }
}
