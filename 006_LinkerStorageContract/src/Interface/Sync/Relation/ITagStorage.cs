using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Storage.Contract.Interface.Sync.Relation
{
    /// <summary>
    /// A tag to assign to linked webpage, without marking them up for duplicate name checking
    /// </summary>
    public interface ITagStorage
    {
        /* --------------- Pull client version from server for in sync w/o state reset ---------------*/

        /// <summary> Find version number to use with max (i.e. max whatever the server has already considered in sync </summary>
        VersionSync SyncMaxServerVersion();

        /// <summary> Prepare for out sync by removing those from the last in sync that are older than validation id that was confirmed in sync window </summary>
        void MarkOutsideServerVersion(UInt64 minVersion, UInt64 maxVersion);

        /* --------------- Out Sync --------------- */

        /// <summary> Push items marked as insert, update to server - push </summary>
        IEnumerable<TagSync> SyncPushFetch(Int32 quantity);

        /// <summary> Mark inserts/updates as zero now that the server has confirmed a successful insert/update - push </summary>
        void SyncPushComplete(IEnumerable<Guid> enumTagIDs);

        /* --------------- In Sync --------------- */

        /// <summary> Purge items from response push that are either missing or just marked deleted (so no dupes from client perspective) - pull </summary>
        void SyncPullDelete(IEnumerable<Guid> enumTagIDs);

        /// <summary> Save all but delete flag from the response push if the last update is newer than local client and not from an out sync that happend since last in sync (i.e. if just updated, but didn't sync, overwrites would cause edit loss - pull </summary>
        void SyncPullUpdate(IEnumerable<TagSync> enumTags);
    }
}
