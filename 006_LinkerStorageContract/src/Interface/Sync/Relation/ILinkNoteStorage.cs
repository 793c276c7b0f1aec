using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Storage.Contract.Interface.Sync.Relation
{
    /// <summary>
    /// Seperate version of notes for each page
    /// </summary>
    public interface ILinkNoteStorage
    {
        /* --------------- Pull client version from server for in sync w/o state reset ---------------*/

        /// <summary> Find version number to use with max (i.e. max whatever the server has already considered in sync </summary>
        VersionSync SyncMaxServerVersion();

        /// <summary> Prepare for out sync by removing those from the last in sync that are older than validation id that was confirmed in sync window </summary>
        void MarkOutsideServerVersion(UInt64 minVersion, UInt64 maxVersion);

        /* --------------- Out Sync --------------- */

        /// <summary> (Filler) </summary>
        IEnumerable<LinkNoteSync> SyncPushFetch(Int32 quantity);       
        
        /// <summary> (Filler) </summary>
        void SyncPushComplete(IEnumerable<Int64> enumLinkNoteIDs);       

        /* --------------- In Sync --------------- */

        /// <summary> (Filler) </summary>
        void SyncPullDelete(IEnumerable<Int64> enumLinkNoteIDs);

        /// <summary> (Filler) </summary>
        void SyncPullUpdate(IEnumerable<LinkNoteSync> enumLinkNotes);
    }
}
