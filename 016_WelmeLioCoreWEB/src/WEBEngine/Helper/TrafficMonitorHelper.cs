using System;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Interface;

namespace WelmeLio.Core.WEBEngine.Helper
{
    /// <summary>
    /// Calls on a traffic monitor that may be absent: without one, the connection counts as up
    /// and nothing is recorded
    /// </summary>
    public static class TrafficMonitorHelper
    {
        /// <summary>
        /// False only while the monitor knows the connection is down
        /// </summary>
        public static bool HaveConnection(ITrafficMonitorService trafficMonitor, bool bForce = false)
        {
            return trafficMonitor == null || trafficMonitor.HaveConnection(bForce);
        }

        /// <summary>
        /// Records the outcome of a request; true when the connection status changed
        /// </summary>
        public static bool LogStatus(ITrafficMonitorService trafficMonitor, ResponseStatus responseStatus)
        {
            return trafficMonitor != null && trafficMonitor.LogStatus(responseStatus);
        }

        /// <summary>
        /// Records a request that failed with an exception
        /// </summary>
        public static void LogError(ITrafficMonitorService trafficMonitor, Exception expError)
        {
            trafficMonitor?.LogError(expError);
        }
    }
}
