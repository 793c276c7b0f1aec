/*
 * Keeps TagPage rows in step with a list view filtered by a set of tags. Adding a link or item
 * writes one tag–page row per tag through AddLinkID, and deleting marks matching rows with
 * DateDeleted instead of removing them. Each operation runs in an update scope and ends with
 * UpdateLinkPageModified on that scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Helper;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.LinkView.Update
{
    using LinkView = Linker.Storage.Contract.Model.Composite.LinkView;
    /// <summary>
    ///     Contains the code to update the fat model.TagPage table when we are showing a ListView.
    /// </summary>
    public class LinkViewUpdateTag : LinkViewUpdate
    {
        /// <summary>
        /// Tag IDs copied to an array at construction, so the source sequence is enumerated once
        /// and later changes to it are not seen; a null enumTagIds makes ToArray throw.
        /// </summary>
        private readonly Guid[] _aguidTagID;

        private readonly ICRUDOperator<TagPageEntity> _crudOperator;

        internal LinkViewUpdateTag(IScopeConnection scopeConnection, IEnumerable<Guid> enumTagIds) : base(scopeConnection
            )
        {
            _crudOperator = CRUDOperatorCache.Operator<TagPageEntity>(scopeConnection);
            _aguidTagID = enumTagIds.ToArray();
        }

        public override void AddLink(ILinkID linkEdit)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                AddLinkID(linkEdit.PageID);
                scopeInstance.UpdateLinkPageModified(linkEdit);
            }
        }

        public override void DeleteLink(ILinkID linkUrl)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                string strSQLDel = @"UPDATE TagPage SET DateDeleted = @dateDeleted WHERE TagID IN @tagIDList AND PageID = @pageID";

                // The tag IDs are sent in partitions from Partition(950), one UPDATE per
                // partition, rather than as one IN list of every tag; DateTime.Now is read again
                // for each statement, so partitions can get slightly different times.
                foreach (var tagListPartial in _aguidTagID.Partition(950))
                    DTOMacro.Execute(
                        scopeInstance, 
                        strSQLDel, 
                        new
                            { 
                                dateDeleted = DateTime.Now,
                                tagIDList = tagListPartial, 
                                pageID = linkUrl.PageID
                            });

                scopeInstance.UpdateLinkPageModified(linkUrl);
            }
        }

        public override void AddItem(LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // Page and site rows are ensured before the tag rows that refer to the page.
                EnsureLinkExists(scopeInstance, item);
                AddLinkID(item.PageID);
                scopeInstance.UpdateLinkPageModified(item);
            }
        }

        public override void DeleteItem(LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                string strSQLDel = @"UPDATE TagPage SET DateDeleted = @dateDeleted WHERE TagID IN @tagIDList AND PageID = @pageID";
                
                foreach (var tagListPartial in _aguidTagID.Partition(950))
                    DTOMacro.Execute(
                        scopeInstance,
                        strSQLDel, 
                        new
                            {
                                dateDeleted = DateTime.Now, 
                                tagIDList = tagListPartial, 
                                pageID = item.PageID
                            });

                scopeInstance.UpdateLinkPageModified(item);
            }
        }

        /// <summary>
        /// Runs one FetchUpdate per tag, so three tags give three upserts for the page and an empty
        /// tag set writes nothing. Each iteration has its own guidTag, so the create and update
        /// lambdas use the tag of their iteration.
        /// </summary>
        private void AddLinkID(long lngID)
        {
            foreach (Guid guidTag in _aguidTagID)
                _crudOperator.FetchUpdate(
                    Connection,
                    new
                        {
                            TagID = guidTag, 
                            PageID = lngID
                        },
                    () => TagMapper.CreateEntity(guidTag, lngID),
                    dto => TagMapper.UpdateEntity(guidTag, lngID, dto),
                    updateLastModifyTime: true);
        }
    }
}
