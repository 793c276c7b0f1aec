/*
 * Counts, sets, moves and removes the tag links of many pages, each method inside one update
 * scope. Tag links are TagPage rows handled through a CRUD operator for TagPageEntity. SetTag
 * inserts or revives these rows, while ClearTag and ClearTags delete them. Only pages whose rows
 * actually changed are passed to PageStorageOperations.UpdateLinkPagesModified. MoveTagPages
 * instead marks the moved pages itself, with an UPDATE on Page in parts of 950.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Batch;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Helper;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Batch
{
    /// <summary>
    /// Tags of many links at once. Removing a tag soft-deletes the tag link; every changed page is
    /// marked modified
    /// </summary>
    public class LinkListTagStorage : ILinkListTagStorage
    {
        #region Members

        readonly IScopeConnection _scopeConnection;
        readonly ICRUDOperator<TagPageEntity> _crudOperator;

        #endregion

        #region Constructor

        internal LinkListTagStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            // The operator for TagPageEntity rows comes from CRUDOperatorCache for this connection
            // and serves every method below.
            _crudOperator = CRUDOperatorCache.Operator<TagPageEntity>(_scopeConnection);
        }

        #endregion

        #region ILinkListTagStorage Members

        /// <summary>
        /// For each live tag on the links: how many of the links carry it
        /// </summary>
        public IEnumerable<LinkTag> FetchTags(IEnumerable<ILinkID> enumLinks)
        {
            // Counts only live tag links whose tag is also live, grouped per tag within a single
            // IN list.
            const string strFetch = "SELECT TagPage.TagID AS TagID, COUNT(TagPage.PageID) AS PageCount FROM TagPage " +
                                    "JOIN Tag ON (Tag.ID = TagPage.TagID AND Tag.DateDeleted IS NULL) " +
                                    "WHERE TagPage.DateDeleted IS NULL AND TagPage.PageID IN @pageIDList GROUP BY TagPage.TagID";
            var dictCounts = new Dictionary<Guid, int>();
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Parts of 950 keep each IN list under the parameter limit; Distinct drops
                // repeated page IDs from each part's list.
                foreach (IEnumerable<ILinkID> enumPart in enumLinks.Partition(950))
                {
                    foreach (LinkTag linkTag in DTOMacro.FetchAll<LinkTag>(scopeInstance, strFetch, new { pageIDList = enumPart.Select(p => p.PageID).Distinct() }))
                    {
                        // Counts from separate parts are summed per tag. TryGetValue leaves
                        // intCount at 0 for a new tag, so a tag with 3 pages in the first part and
                        // 2 in the second ends at 5.
                        dictCounts.TryGetValue(linkTag.TagID, out int intCount);
                        dictCounts[linkTag.TagID] = intCount + linkTag.PageCount;
                    }
                }
            }
            // The merged totals are rebuilt as one LinkTag per tag.
            return dictCounts.Select(o => new LinkTag() { TagID = o.Key, PageCount = o.Value }).ToList();
        }

        /// <summary>
        /// Puts the tag on each link: a removed tag link is revived, a missing one added
        /// </summary>
        public void SetTag(IEnumerable<ILinkID> enumLinks, Guid guidTag)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Collects only links whose tag link was inserted or revived; a link that already
                // carries the live tag is left out, and its page is not marked modified.
                var listChanged = new List<ILinkID>();
                foreach (ILinkID linkID in enumLinks)
                {
                    // The lookup also finds soft-deleted rows, which are then revived instead of a
                    // second row being inserted.
                    TagPageEntity entity = _crudOperator.FetchSingle(_scopeConnection, new { TagID = guidTag, PageID = linkID.PageID });
                    if (entity == null)
                    {
                        _crudOperator.Insert(_scopeConnection, TagMapper.CreateEntity(guidTag, linkID.PageID));
                        listChanged.Add(linkID);
                    }
                    else if (entity.DateDeleted != null)
                    {
                        _crudOperator.UnDeleteWhere(_scopeConnection, new { TagID = guidTag, PageID = linkID.PageID });
                        listChanged.Add(linkID);
                    }
                }
                PageStorageOperations.UpdateLinkPagesModified(scopeInstance, listChanged);
            }
        }

        /// <summary>
        /// Moves every live link of one tag to another tag
        /// </summary>
        public void MoveTagPages(Guid guidTagFrom, Guid guidTagTo)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Materialized before the loop, since the loop deletes these very source rows and
                // the list is walked again for the Page updates.
                var listPages = DTOMacro.FetchAll<long>(scopeInstance,
                    "SELECT PageID FROM TagPage WHERE TagID = @tagID AND DateDeleted IS NULL", new { tagID = guidTagFrom }).ToList();
                foreach (long lngPageID in listPages)
                {
                    // As in SetTag, the target link is added when missing or revived when deleted;
                    // a live target link is kept as it is.
                    TagPageEntity entity = _crudOperator.FetchSingle(_scopeConnection, new { TagID = guidTagTo, PageID = lngPageID });
                    if (entity == null)
                    {
                        _crudOperator.Insert(_scopeConnection, TagMapper.CreateEntity(guidTagTo, lngPageID));
                    }
                    else if (entity.DateDeleted != null)
                    {
                        _crudOperator.UnDeleteWhere(_scopeConnection, new { TagID = guidTagTo, PageID = lngPageID });
                    }
                    // The source link is removed for every page, even when the page already
                    // carried the target tag.
                    _crudOperator.DeleteWhere(_scopeConnection, new { TagID = guidTagFrom, PageID = lngPageID });
                }
                // Every moved page gets its DateModified and ClientVersion bumped here, in parts
                // of 950, whether or not its target link changed.
                foreach (IEnumerable<long> enumPart in listPages.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, "UPDATE Page SET DateModified = @LastModified, ClientVersion = ClientVersion + 1 WHERE ID IN @pageIDList",
                        new { LastModified = DateTime.Now, pageIDList = enumPart });
                }
            }
        }

        /// <summary>
        /// Takes the tag off each link
        /// </summary>
        public void ClearTag(IEnumerable<ILinkID> enumLinks, Guid guidTag)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                var listChanged = new List<ILinkID>();
                foreach (ILinkID linkID in enumLinks)
                {
                    // A page counts as changed only when DeleteWhere reports at least one affected
                    // row.
                    if (_crudOperator.DeleteWhere(_scopeConnection, new { TagID = guidTag, PageID = linkID.PageID }) > 0)
                    {
                        listChanged.Add(linkID);
                    }
                }
                PageStorageOperations.UpdateLinkPagesModified(scopeInstance, listChanged);
            }
        }

        /// <summary>
        /// Takes every tag off each link
        /// </summary>
        public void ClearTags(IEnumerable<ILinkID> enumLinks)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                var listChanged = new List<ILinkID>();
                foreach (ILinkID linkID in enumLinks)
                {
                    // Without TagID the filter matches every tag link of the page, so one call
                    // removes all its tags.
                    if (_crudOperator.DeleteWhere(_scopeConnection, new { PageID = linkID.PageID }) > 0)
                    {
                        listChanged.Add(linkID);
                    }
                }
                PageStorageOperations.UpdateLinkPagesModified(scopeInstance, listChanged);
            }
        }

        #endregion
    }
}
