using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Lifetime;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Location
{
    /// <summary>
    /// Stores the links between pages and folders in FolderPage. Removing a link soft-deletes it,
    /// and UpdateFolders can restore it later.
    /// </summary>
    public class FolderLinkStorage : IFolderLinkStorage
    {
        #region Members

        // Store the scope connection object
        readonly IScopeConnection _scopeConnection;

        readonly ICRUDOperator<FolderEntity> _crudOperator;

        #endregion

        #region Constructor

        internal FolderLinkStorage(IScopeConnection scopeConnection)
        {
            // Store the scope connection object
            _scopeConnection = scopeConnection;

            _crudOperator = CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        #endregion

        #region IFolderLinkStorage Members

        /// <summary>
        /// Counts only active links, and does not check that the folder row itself exists.
        /// </summary>
        public int FetchFolderItemCount(Guid guidFolderID)
        {
            // Count the pages linked to the folder
            var strFetch = "SELECT COUNT(FolderPage.PageID) FROM FolderPage WHERE FolderPage.FolderID = @folderID AND FolderPage.DateDeleted IS NULL";

            // Get the count
            using (var scope = _scopeConnection.EnterUpdate())
            {
                var iCount = DTOMacro.ExecuteScalar<int>(scope, strFetch, new { folderID = guidFolderID });

                return iCount;
            }
        }

        public IEnumerable<Guid> FetchFolderIDs(long lngPageID)
        {
            // The LEFT JOIN drops links whose folder has no Folder row, except for the root
            // folders passed in, which are always returned while their link is active.
            var strFetch = "SELECT FolderPage.FolderID"
                + " FROM FolderPage"
                + " LEFT JOIN Folder ON (FolderPage.FolderID = Folder.ID)"
                + " WHERE FolderPage.PageID = @pageID AND FolderPage.DateDeleted IS NULL AND (Folder.ID IS NOT NULL OR FolderPage.FolderID IN @rootFolders)";

            // Yield the ids
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // Lazy: the scope stays open until the caller finishes enumerating or disposes the
                // enumerator.
                var enumIDs = DTOMacro.FetchAll<Guid>(scope, strFetch, new { pageID = lngPageID, rootFolders = new[] { KnownFolder.Home } });

                // Return the ids
                foreach (var id in enumIDs)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// The inner join returns only folders that still have a Folder row and an active link to
        /// the page.
        /// </summary>
        public IEnumerable<Folder> FetchFolders(long lngPageID)
        {
            // Fetch statement and where clause
            string strFetch = _crudOperator.SelectStatement;

            // Add the join
            strFetch += @"JOIN FolderPage ON (FolderPage.FolderID = Folder.ID AND FolderPage.DateDeleted IS NULL) WHERE FolderPage.PageID = @pageID";

            // Open connection to the database
            using (var scope = _scopeConnection.EnterUpdate())
            {
                foreach (var foldero in DTOMacro.FetchAll<FolderEntity>(scope, strFetch, new { pageID = lngPageID }))
                {
                    // Get the folder
                    yield return FolderMapper.ToDTO(foldero);
                }
            }
        }

        /// <summary>
        /// Adds links for every folder in enumFolders. With bReset it also soft-deletes active
        /// links to folders not in the set. Duplicate IDs in the input count once. Returns the
        /// number of inserts, restores and deletes. Example: A is active, B is deleted, and the
        /// input is {B, C} with reset, giving delete A, restore B, insert C = 3.
        /// </summary>
        public int UpdateFolders(long lngPageID, IEnumerable<Guid> enumFolders, bool bReset)
        {
            var iChanged = 0;

            // Make CRUD operator
            var folderLinkOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            using (_scopeConnection.EnterUpdate())
            {
                // Get the existing set of folders
                var dict = FetchFolderLocations(lngPageID).ToDictionary(tl => tl.LocationID);

                // Get the set of new folders
                var setNewFolders = new HashSet<Guid>(enumFolders);

                // If a reset...
                if (bReset)
                {
                    #region Delete removed
                    foreach (var kvp in dict)
                    {
                        // If not in the new set...
                        if (setNewFolders.Contains(kvp.Key) == false)
                        {
                            // If this one is not deleted...
                            if (kvp.Value.DateDeleted == null)
                            {
                                // Remove
                                folderLinkOperator.DeleteWhere(_scopeConnection, new { FolderID = kvp.Key, PageID = lngPageID });
                                iChanged++;
                            }
                        }
                    }
                    #endregion
                }

                #region Add new & Undelete existing
                // Add all the new ones
                foreach (var id in setNewFolders)
                {
                    PageLocationView entity;

                    // If the folder link exists...
                    if (dict.TryGetValue(id, out entity))
                    {
                        // Check for undelete
                        if (entity.DateDeleted != null)
                        {
                            // UnDelete
                            folderLinkOperator.UnDeleteWhere(_scopeConnection, new { FolderID = id, PageID = lngPageID });
                            iChanged++;
                        }
                    }
                    else
                    {
                        // Create a new entity
                        var entityToAdd = FolderMapper.CreateEntity(id, lngPageID);

                        // Add the new entity to the database
                        folderLinkOperator.Insert(_scopeConnection, entityToAdd);

                        // This counts as a change
                        iChanged++;
                    }
                }
                #endregion
            }

            // Return the number
            return iChanged;
        }

        /// <summary>
        /// Removes only links returned by FetchFolderIDs: active links to existing folders or to
        /// root folders. Other active links to the page are left in place.
        /// </summary>
        public int RemoveFolders(long lngPageID)
        {
            // Make CRUD operator
            var map = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            // Return the number removed
            var removed = 0;

            using (_scopeConnection.EnterUpdate())
            {
                // Get the existing set of folder (takes care of rootFolders delete)
                var setRemove = new HashSet<Guid>(FetchFolderIDs(lngPageID));

                // Remove the folder links
                foreach (var id in setRemove)
                {
                    // Remove
                    map.DeleteWhere(_scopeConnection, new { FolderID = id, PageID = lngPageID });
                    removed++;
                }
            }

            // Return how many were changed
            return removed;
        }

        public IEnumerable<long> FetchPageIDs(Guid guidFolderID)
        {

            // Fetch all the IDs of the pages links to the folder
            const string strFetch = "SELECT PageID FROM FolderPage WHERE FolderPage.FolderID = @FolderID AND FolderPage.DateDeleted IS NULL";

            // Open connection to the database
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // Get the ids
                var enumIDs = DTOMacro.FetchAll<long>(scope, strFetch, new { FolderID = guidFolderID });

                // Return the ids
                foreach (var id in enumIDs)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Gives every page actively linked to the source folder a link to the target folder. With
        /// movePages, the source link is also deleted. The count is the number of source pages,
        /// whether or not a target link already existed.
        /// </summary>
        public int TransferPages(Guid guidFolderFromID, Guid guidFolderToID, bool movePages)
        {
            int iChanged = 0;

            // Make CRUD operator
            var folderLinkOperator = CRUDOperatorCache.Operator<FolderPageEntity>(_scopeConnection);

            using (_scopeConnection.EnterUpdate())
            {
                // Loop over all pages associated with the folder
                foreach (var pageID in FetchPageIDs(guidFolderFromID).ToList())
                {
                    folderLinkOperator.FetchUpdate(_scopeConnection,
                        new { FolderID = guidFolderToID, PageID = pageID },
                        fnLoad: () => FolderMapper.CreateEntity(guidFolderToID, pageID),
                        fnUpdate: page =>
                        {
                            // An empty update leaves an existing live target link exactly as it was; a removed one is revived.
                            return;
                        },
                        bInsertIfMissing: true);

                    if (movePages)
                    {
                        // Delete link
                        folderLinkOperator.DeleteWhere(_scopeConnection, new { FolderID = guidFolderFromID, PageID = pageID });
                    }

                    iChanged++;
                }
            }

            // Return how many were changed
            return iChanged;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns every link row for the page, soft-deleted ones included, with the folder ID
        /// exposed as LocationID.
        /// </summary>
        private IEnumerable<PageLocationView> FetchFolderLocations(long lngPageID)
        {
            // Fetch statement and where clause
            const string strFetch = @"SELECT FolderID as LocationID, PageID, DateDeleted FROM FolderPage WHERE FolderPage.PageID = @pageID";

            // open data context and query for folder links
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // loop over the result set
                foreach (var dto in DTOMacro.FetchAll<PageLocationView>(scope, strFetch, new { pageID = lngPageID }))
                {
                    // Return this one
                    yield return dto;
                }
            }
        }

        #endregion
    }
}
