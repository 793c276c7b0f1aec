/*
 * Per-location summary row with the minimum, maximum and count of page IDs and of page versions.
 * The page ID figures are non-nullable longs, while the version figures are nullable unsigned
 * longs.
 */
using System;

namespace Linker.Storage.Persistence.Model.Sync
{
    public class LocationVersionSync
    {
        public Guid LocationID { get; set; }
        public string Name { get; set; }

        public long PageIDMax { get; set; }
        public long PageIDCount { get; set; }
        public long PageIDMin { get; set; }

        public ulong? PageVersionMin { get; set; }
        public ulong? PageVersionCount { get; set; }
        public ulong? PageVersionMax { get; set; }
    }
}
