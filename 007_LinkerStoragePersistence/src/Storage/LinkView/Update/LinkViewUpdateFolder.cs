/*
 * Keeps FolderPage rows for one folder in step with a list view. Adding links or items upserts the
 * folder–page row through AddLinkID, while deleting sets DateDeleted on that row instead of
 * removing it. Each operation runs inside an update scope from the shared connection and finishes
 * with UpdateLinkPageModified on that scope.
 */
using System;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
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
    ///     Contains the code to update the fat model.FolderPage table when we are showing a ListVeiw.
    /// </summary>
    public class LinkViewUpdateFolder : LinkViewUpdate
    {
        /// <summary>
        /// Every row this instance touches is keyed by this folder ID together with a page ID.
        /// </summary>
        private readonly Guid _guidFolderID;

        private readonly ICRUDOperator<FolderPageEntity> _crudOperator;

        internal LinkViewUpdateFolder(IScopeConnection scopeConnection, Guid guidFolderId) : base(scopeConnection)
        {
            _crudOperator = CRUDOperatorCache.Operator<FolderPageEntity>(scopeConnection);
            _guidFolderID = guidFolderId;
        }

        public override void AddLink(ILinkID linkEdit)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // The FolderPage row is written before UpdateLinkPageModified is called on the
                // same scope.
                AddLinkID(linkEdit.PageID);
                scopeInstance.UpdateLinkPageModified(linkEdit);
            }
        }

        public override void DeleteLink(ILinkID linkUrl)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // Soft delete: the row stays and only its DateDeleted is set to local time; a page
                // not in this folder matches no row and nothing changes.
                string strSQLDel = @"UPDATE FolderPage SET DateDeleted = @dateDeleted WHERE folderID = @FolderID AND pageID = @PageID";

                DTOMacro.Execute(
                    scopeInstance, 
                    strSQLDel, 
                    new
                        { 
                            dateDeleted = DateTime.Now,
                            FolderID = _guidFolderID, 
                            PageID = linkUrl.PageID
                        });

                scopeInstance.UpdateLinkPageModified(linkUrl);
            }
        }

        public override void AddItem(LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                // EnsureLinkExists runs first so the site and page exist before the folder row
                // pointing at the page is written.
                EnsureLinkExists(scopeInstance, item);
                AddLinkID(item.PageID);
                scopeInstance.UpdateLinkPageModified(item);
            }
        }

        public override void DeleteItem(LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
            {
                string strSQLDel = @"UPDATE FolderPage SET DateDeleted = @dateDeleted WHERE folderID = @FolderID AND pageID = @PageID";

                DTOMacro.Execute(
                    scopeInstance, 
                    strSQLDel, 
                    new
                        {
                            dateDeleted = DateTime.Now, 
                            FolderID = _guidFolderID, 
                            PageID = item.PageID
                        });

                scopeInstance.UpdateLinkPageModified(item);
            }
        }

        /// <summary>
        /// FetchUpdate receives the key of FolderID and PageID, a factory that builds a new entity
        /// through CreateEntity and an updater that passes an existing one to UpdateEntity, with
        /// updateLastModifyTime set.
        /// </summary>
        private void AddLinkID(long lngID)
        {
            _crudOperator.FetchUpdate(
                Connection,
                new
                    {
                        FolderID = _guidFolderID, 
                        PageID = lngID
                    },
                () => FolderMapper.CreateEntity(_guidFolderID, lngID),
                dto => FolderMapper.UpdateEntity(_guidFolderID, lngID, dto),
                updateLastModifyTime: true);
        }
    }
}
