using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Stores the links between pages and tags in TagPage. Removing a link soft-deletes it, and
    /// UpdateTags can restore it later.
    /// </summary>
    public class TagLinkStorage : ITagLinkStorage
    {
        #region Members

        // store the scope connection object
        readonly IScopeConnection _scopeConnection;

        readonly ICRUDOperator<TagEntity> _crudOperator;

        #endregion

        #region Constructor

        internal TagLinkStorage(IScopeConnection scopeConnection)
        {
            // Store the scope connection object
            _scopeConnection = scopeConnection;

            _crudOperator = CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
        }

        #endregion

        #region ITagLinkStorage Members

        /// <summary>
        /// The inner join skips links whose tag has no Tag row.
        /// </summary>
        public IEnumerable<Guid> FetchTagIDs(long lngPageID)
        {
            // Fetch statement and where clause
            const string strFetch = "SELECT Tag.ID FROM Tag JOIN TagPage ON (TagPage.TagID = Tag.ID AND TagPage.DateDeleted IS NULL) WHERE TagPage.PageID = @pageID";

            // open data context and query for tags
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // loop over the result set
                foreach (var id in DTOMacro.FetchAll<Guid>(scope, strFetch, new { pageID = lngPageID }))
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Returns only tags that have both a Tag row and an active link to the page.
        /// </summary>
        public IEnumerable<Contract.Model.Tag> FetchTags(long lngPageID)
        {
            // Fetch statement and where clause
            string strFetch = _crudOperator.SelectStatement;

            strFetch += @"JOIN TagPage ON (TagPage.TagID = Tag.ID AND TagPage.DateDeleted IS NULL) WHERE TagPage.PageID = @pageID";

            // open data context and query for tags
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // loop over the result set
                foreach (var dto in DTOMacro.FetchAll<TagEntity>(scope, strFetch, new { pageID = lngPageID }))
                {
                    yield return TagMapper.ToDTO(dto); 
                }
            }
        }

        /// <summary>
        /// Returns active links only, whether or not the tag row still exists.
        /// </summary>
        public IEnumerable<long> FetchPageIDs(Guid guidTagID)
        {
            // Fetch statement and where clause
            const string strFetch = "SELECT PageID FROM TagPage WHERE TagPage.TagID = @tagID AND TagPage.DateDeleted IS NULL";

            // Open connection to the database
            using (var scope = _scopeConnection.EnterUpdate())
            {
                // Get the ids
                var enumIDs = DTOMacro.FetchAll<long>(scope, strFetch, new { tagID = guidTagID });

                // Return the ids
                foreach (var id in enumIDs)
                {
                    yield return id;
                }
            }
        }

        /// <summary>
        /// Same rules as the folder version. With bReset, active links to tags not in enumTags are
        /// soft-deleted. Deleted links to requested tags are restored instead of re-inserted.
        /// Duplicate input IDs count once. The return value counts every insert, restore and
        /// delete.
        /// </summary>
        public int UpdateTags(long lngPageID, IEnumerable<Guid> enumTags, bool bReset)
        {
            var iChanged = 0;

            // Make CRUD operator
            var tagLinkOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            using (_scopeConnection.EnterUpdate())
            {
                // Get the existing set of tags
                var dict = FetchTagLocations(lngPageID).ToDictionary(tl => tl.LocationID);

                // Get the set of new tags
                var setNewTags = new HashSet<Guid>(enumTags);

                // If a reset...
                if (bReset)
                {
                    #region Delete removed
                    foreach (var kvp in dict)
                    {
                        // If not in the new set...
                        if (setNewTags.Contains(kvp.Key) == false)
                        {
                            // If this one is not deleted...
                            if (kvp.Value.DateDeleted == null)
                            {
                                // Remove
                                tagLinkOperator.DeleteWhere(_scopeConnection, new { TagID = kvp.Key, PageID = lngPageID });
                                iChanged++;
                            }
                        }
                    }
                    #endregion
                }

                #region Add new & Undelete existing
                // Add all the new ones
                foreach (var id in setNewTags)
                {
                    PageLocationView entity;

                    // If the tag exists...
                    if (dict.TryGetValue(id, out entity))
                    {
                        // Check for undelete
                        if (entity.DateDeleted != null)
                        {
                            // UnDelete
                            tagLinkOperator.UnDeleteWhere(_scopeConnection, new { TagID = id, PageID = lngPageID });
                            iChanged++;
                        }
                    }
                    else
                    {
                        // Create a new entity
                        var entityToAdd = TagMapper.CreateEntity(id, lngPageID);

  		               // Add the new entity to the database
                        tagLinkOperator.Insert(_scopeConnection, entityToAdd);

                        // This counts as a change
                        iChanged++;
                    }
                }
                #endregion
            }

            // Return the number
            return iChanged;
        }

        public int RemoveTags(long lngPageID)
        {
            // Make CRUD operator
            var dbo = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            // Return the number removed
            var removed = 0;

            // Get the existing set of tags
            using (_scopeConnection.EnterUpdate())
            {
                // Only tags that still have a Tag row are removed, because FetchTagIDs joins to
                // Tag. The full set is built before any delete runs.
                var setTags = new HashSet<Guid>(FetchTagIDs(lngPageID));

                // Remove the tag links
                foreach (var id in setTags)
                {
                    // Remove
                    dbo.DeleteWhere(_scopeConnection, new { TagID = id, PageID = lngPageID });
                    removed++;
                }
            }
            
            // Return how many were changed
            return removed;
        }

        /// <summary>
        /// Always a move: each page actively linked to the source tag gets a target link, and then
        /// its source link is deleted. The count is the number of source pages.
        /// </summary>
        public int TransferPages(Guid guidTagFromID, Guid guidTagToID)
        {
            int iChanged = 0;

            // Make CRUD operator
            var tagLinkOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);

            using (_scopeConnection.EnterUpdate())
            {
                // Loop over all pages associated with the tag
                foreach (var pageID in FetchPageIDs(guidTagFromID).ToList())
                {
                    // Fetch
                    tagLinkOperator.FetchUpdate(_scopeConnection,
                        new { TagID = guidTagToID, PageID = pageID },
                        fnLoad: () => TagMapper.CreateEntity(guidTagToID, pageID),
                        fnUpdate: page =>
                        {
                            // An empty update keeps an existing live target link unchanged; a removed one is revived.
                            return;
                        },
                        bInsertIfMissing: true);

                    // Delete 
                    tagLinkOperator.DeleteWhere(_scopeConnection, new { TagID = guidTagFromID, PageID = pageID });

                    iChanged++;
                }
            }

            // Return how many were changed
            return iChanged;
        }

        #endregion

        #region Helpers

        // Fetch all the tag links currently set up for the specified page
        private IEnumerable<PageLocationView> FetchTagLocations(long lngPageID)
        {
            // Fetch statement and where clause
            const string strFetch = @"SELECT TagID as LocationID, PageID, DateDeleted FROM TagPage WHERE TagPage.PageID = @pageID";

            // open data context and query for tags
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
