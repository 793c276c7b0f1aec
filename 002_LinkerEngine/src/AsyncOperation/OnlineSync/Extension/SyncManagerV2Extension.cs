/*
 * Builds a timestamped data file path for a sync entity inside the sync manager's bucket folder.
 */
using System;
using System.IO;
using Linker.Engine.AsyncOperation.OnlineSync.Constant;
using Linker.Engine.AsyncOperation.OnlineSync.Interfaces;

namespace Linker.Engine.AsyncOperation.OnlineSync.Extension
{
    public static class SyncManagerV2Extension
    {
        #region Methods

        internal static string MakeEntityPath(
            this ILinkSyncManagerV2Int linkSyncManager,
            SyncEntity             syncEntity)
        {
            var dtNow = DateTime.Now;
            var strBucketPath = linkSyncManager.BucketPath;

            // The bucket directory is created first, so callers can write to the returned path
            // right away.
            Directory.CreateDirectory(strBucketPath);
            // The name is the entity name plus time-of-day ticks padded to 12 digits. One second
            // past midnight is 10000000 ticks, giving "000010000000". A full day of 864000000000
            // ticks still fits.
            return Path.Combine(strBucketPath, $"{syncEntity}-{dtNow.TimeOfDay.Ticks:000000000000}.data");
        }

        #endregion // Methods
    }
}
