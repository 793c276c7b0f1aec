using WelmeLio.Core.Data.Model.Common;

namespace WelmeLio.Core.Data.Model.Extensions
{
    /// <summary>
    /// Helpers on DeltaMonitor
    /// </summary>
    public static class DeltaMonitorExtensions
    {
        /// <summary>
        /// True when there is no monitor or it holds no mark yet
        /// </summary>
        public static bool IsNullOrEmpty(this DeltaMonitor deltaMonitor)
        {
            return deltaMonitor == null || (!deltaMonitor.LastModified.HasValue && !deltaMonitor.LastDeleted.HasValue);
        }
    }
}
