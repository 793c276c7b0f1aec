// Part of the stand-in for the online service (see Program.cs): one kind of sync record.
using System;
using System.IO;
using WelmeLio.Core.IO.SyncStore.Contract.Model;

namespace Linker.OnlineService
{
    /// <summary>
    /// The sync store of one record kind (tags, tag pages, folders, folder pages, links, notes).
    /// </summary>
    public interface ISyncKind
    {
        /// <summary>
        /// Stores the records of the pushed stream and returns the stream of the records changed
        /// from maxServerVersion on; null when records were pushed without the right to update.
        /// </summary>
        MemoryStream Exchange(Guid bucketId, Stream pushed, ulong maxServerVersion, bool mayUpdate);

        /// <summary>
        /// Min, check and max version over the live records.
        /// </summary>
        VersionSpan Versions(Guid bucketId);
    }
}
