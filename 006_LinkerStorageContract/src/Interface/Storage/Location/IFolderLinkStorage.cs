using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Location
{
    /// <summary>
    /// Assigns folder to links, some of the assignments may come from auto-filer
    /// </summary>
    public interface IFolderLinkStorage
    {
        /// <summary> Total links of just this one folder </summary>
        int FetchFolderItemCount(Guid guidFolderID);
        /// <summary> Fetch folder ID to link (i.e. primary key) </summary>
        IEnumerable<Guid> FetchFolderIDs(long lngPageID);
        /// <summary> Fetch folder name to link </summary>
        IEnumerable<Folder> FetchFolders(long lngPageID);
        /// <summary> Adds links, and optional removes non-linked, as folder links </summary>
        int UpdateFolders(long lngPageID, IEnumerable<Guid> enumFolders, bool bReset);
        /// <summary> Removes links from link to folder id table (unless auto-filer link or other link, then it just moves the old link to another folder) </summary>
        int RemoveFolders(long lngPageID);
        /// <summary>
        /// Fetch all pages associated with this folder to support bulk searches, checking, exporting and syncronization
        /// </summary>
        IEnumerable<long> FetchPageIDs(Guid guidFolderID);
        /// <summary> Links of one folder associated with another </summary>
        int TransferPages(Guid guidFolderFromID, Guid guidFolderToID, bool movePages);
    }
}
