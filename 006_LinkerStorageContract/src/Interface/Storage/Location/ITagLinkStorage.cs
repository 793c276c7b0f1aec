using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Location
{
    /// <summary>
    /// Assigns tags to links, some of the assignments may come from auto-filer
    /// </summary>
    public interface ITagLinkStorage
    {
        /// <summary> Fetch tag ID to link </summary>
        IEnumerable<Guid> FetchTagIDs(long lngPageID);
        /// <summary> Fetch tag name to link </summary>
        IEnumerable<Tag> FetchTags(long lngPageID);
        /// <summary> Adds links, and optional removes non-linked, as tag links </summary>
        int UpdateTags(long lngPageID, IEnumerable<Guid> enumTags, bool bReset);
        /// <summary> Removes links from link to tag id table (unless parent from a folder) </summary>
        int RemoveTags(long lngPageID);
        /// <summary>
        /// Fetch all pages associated with this tag to support bulk searches, checking, exporting and syncronization
        /// </summary>
        IEnumerable<long> FetchPageIDs(Guid guidTagID);
        /// <summary> Links of one tag moved to another </summary>
        int TransferPages(Guid guidTagFromID, Guid guidTagToID);
    }
}
