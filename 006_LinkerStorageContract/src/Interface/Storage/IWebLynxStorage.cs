using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Batch;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Interface.Storage.Other;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Interface.Sync;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;

namespace Linker.Storage.Contract.Interface.Storage
{
    /// <summary> Data for the application, including the filer </summary>

    public interface IWebLynxStorage : IDisposable
    {
        /// <summary>
        /// Create a copy of this instance
        /// </summary>
        /// <returns>Same connection information in a new instance</returns>
        IWebLynxStorage Clone();

        // To allow for multiple different sync implementations
        // To separate the interface from the implementation
        /// <summary>
        /// Create synchronization instance
        /// </summary>
        /// <returns>Synchronization copy to server (at cost of additional network latency) or client (at cost of server scalability)</returns>
        IWebLynxSync CreateSync();

        /* ---------------------- Storage of Table Row Types ---------------------- */

        /// <summary> Folder links are associated with </summary>
        IFolderStorage FolderStorage { get; }
        /// <summary> Tags the links are assoicated with </summary>
        ITagStorage TagStorage { get; }
        /// <summary> Generic settings (collapsed or expanded) </summary>
        ISettingStorage SettingsStorage { get; }
        /// <summary> Configurable options for automatically assiging using rules (pages to folders) </summary>
        IAutoFilerStorage AutoFilerStorage { get; }
        /// <summary> Webpage link </summary>
        ILinkStorage LinkEditStorage { get; }
        /// <summary> Retreive and update tags for multiple sites </summary>
        ILinkListTagStorage LinkListTagStorage { get; }
        /// <summary> Default notesfor site (applies to all pages of a site that do not have its own notes) </summary>
        ILinkListNoteStorage LinkListNoteStorage { get; }
        /// <summary> Retreive and update saved content for multiple pages </summary>
        ILinkListContentStorage LinkListContentStorage { get; }
        /// <summary> Favorite icons of the sites linked </summary>
        IIconStorage IconStorage { get; }

        /* ---------------------- Storage of Link to Folder/Tag Relationships ---------------------- */
        // Alternative for Entity Framework without foriegn keys for one-to-many relationships
        // Supports deferred synchronization by allowing edits to the link to the folder and tag before actual sync that saves the page

        /// <summary> Link to folder relationships </summary>
        IFolderLinkStorage LinkFolderStorage { get; }
        /// <summary> Link to tag relationships </summary>
        ITagLinkStorage LinkTagStorage { get; }

        /* ---------------------- Fetch deleted tags/folders to check if a link was deleted ---------------------- */
        // Has a counter to detect multiple instances of the app running, where one may try to use a tag or folder the other has delete
        // These are needed since the edit pages don't list deleted tags/folders (they are the ones marked deleted to start)

        /// <summary> Fetch marked deleted and still present tags </summary>
        IListDeltaStorage<Guid, Model.Tag> TagFetch { get; }
        /// <summary> Fetch marked deleted and still present folders </summary>
        IListDeltaStorage<Guid, Model.Folder> FolderFetch { get; }

        /* ---------------------- Link Management Operations ---------------------- */

        /// <summary> Update a link in the history as being recently clicked </summary>
        void LinkClicked(ILinkIDEquate linkID);

        /* ---------------------- Find External Libraries for Online Checker and Icon Downloader ---------------------- */

        /// <summary> Fetch all icons with a given path </summary>
        IEnumerable<LinkURL> FetchSiteIconLinks(string iconPath);
        /// <summary> Fetch links that have not yet been checked along with their ID </summary>
        IEnumerable<LinkURL> GetUncheckedLinks();
        /// <summary> Total of what remains to be checked or those not checked in a while </summary>
        IEnumerable<LinkURL> GetUncheckedFolderLinks(Guid guidFolderID, bool bIncludeInvalid);
        /// <summary> Fetch a small subset of links to check </summary>
        IEnumerable<LinkURL> GetLinksToCheck(TimeSpan spanWindow);
        /// <summary> Based on Server Time (not client time, which may be different) </summary>
        DateTime? GetOldestCheck();

        /* ---------------------- Online Checking - For updating after iterator has been loaded to cache ---------------------- */

        /// <summary> Update flag to indicatre bookmark is being checked </summary>
        void SetLoadingStatus(IEnumerable<LinkURL> enumLinks);
        /// <summary> Update flag to indicatre bookmark is no longer being checked </summary>
        void ResetLoadingStatus(ILinkIDEquate linkID);

        /* ---------------------- Stored Procedure Definition to Support User Interface ---------------------- */

        /// <summary> Factory for view to fetch current subset of ItemView from database that cannot be modified until view is closed </summary>
        ILinkViewFetch CreateLinkViewFetchOpen(OpenType viewType, ListFilterQP listFilter);
        /// <summary> Factory for view to fetch current subset of ItemView from database that cannot be modified until view is closed </summary>
        ILinkViewFetch CreateLinkViewFetchTags(IEnumerable<Model.Tag> tagsOpen, ListFilterQP listFilter);
        /// <summary> Factory for view to fetch current subset of ItemView from database that cannot be modified until view is closed </summary>
        ILinkViewFetch CreateLinkViewFetchFolder(Model.Folder foldenOpen, ListFilterQP listFilter);
        /// <summary> Factory for view to fetch current subset of ItemView from database that cannot be modified until view is closed </summary>
        ILinkViewFetch CreateLinkViewFetchConstruct(ListFilterQP listFilter);

        /// <summary> Factory for view to update items and links in database </summary>
        ILinkViewUpdate CreateLinkViewUpdateOpen(OpenType viewType);
        /// <summary> Factory for view to update items and links in database </summary>
        ILinkViewUpdate CreateLinkViewUpdateFolder(Model.Folder foldenOpen);
        /// <summary> Factory for view to update items and links in database </summary>
        ILinkViewUpdate CreateLinkViewUpdateTags(IEnumerable<Model.Tag> enumTags);
        /// <summary> Factory for view to update items and links in database </summary>
        ILinkViewUpdate CreateLinkViewUpdateConstruct();

        /// <summary> Optimize for large number updates to links </summary>
        IDisposable EnterLargeLinkUpdate();
        /* ---------------------- Housekeeping ---------------------- */

        /* ---------------------- Find orphaned folders ---------------------- */
        /* ---------------------- Find orphaned tags ---------------------- */
        /* ---------------------- Remove orphaned metadata rows (includes orphaned links) ---------------------- */
        /// <summary> Folders without any links pointing to it </summary>
        int RemoveEmptyFolders();
        /// <summary> Tags without any links pointing to it </summary>
        int RemoveEmptyTags();
        /// <summary> Clean orphaned folders </summary>
        void CleanOrphanedFolders();
        /// <summary> Clean orphaned tags </summary>
        void CleanOrphanedTags();
        /// <summary> Clean all the leftover floating tables </summary>
        void CleanOrphanedData(bool isSyncing);
    }
}
