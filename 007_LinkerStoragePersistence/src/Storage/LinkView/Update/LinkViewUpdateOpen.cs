using System;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.LinkView.Update
{
    using LinkView = Linker.Storage.Contract.Model.Composite.LinkView;
    /// <summary>
    ///     Contains the code to update the fat link link table when we are showing a basic Open File Dialog box.
    /// </summary>
    public class LinkViewUpdateOpen : LinkViewUpdate
    {
        /// <summary>
        /// Chooses whether DeleteLink hard-deletes the page or soft-deletes its folder and tag
        /// links.
        /// </summary>
        private readonly OpenType _viewType;

        private readonly ICRUDOperator<PageEntity> _crudOperatorPage;

        internal LinkViewUpdateOpen(IScopeConnection scopeConnection, OpenType viewType) : base(scopeConnection)
        {
            _crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(Connection);

            _viewType = viewType;
        }

        public OpenType ViewType
        {
            get { return _viewType; }
        }

        public override void AddLink(ILinkID linkEdit)
        {
            //Do nothing. We base Menu/Search operations based on Date Added. 
            //Adding in folderID for search has generated such a high volume of updates as to create an obviousl slowdown in performance.
        }

        public override void DeleteLink(ILinkID linkUrl)
        {
            // For FileOrFolder views the page row itself is deleted and nothing else runs.
            if (_viewType == OpenType.FileOrFolder)
            {
                _crudOperatorPage.DeleteWhere(
                    Connection,
                    new
                        {
                            ID = linkUrl.PageID, 
                            SiteID = linkUrl.SiteID
                        });
                return;
            }

            using (var scopeInstance = Connection.EnterUpdate())
            {
                // Other view types soft-delete every folder link of the page, whatever the folder.
                string strSQLDel = @"UPDATE FolderPage SET DateDeleted = @dateDeleted WHERE PageID = @pageID";

                DTOMacro.Execute(scopeInstance, strSQLDel, new { dateDeleted = DateTime.Now, pageID = linkUrl.PageID });

                // The tag links of the page are soft-deleted in the same scope as its folder
                // links.
                strSQLDel = @"UPDATE TagPage SET DateDeleted = @dateDeleted WHERE PageID = @pageID";

                DTOMacro.Execute(scopeInstance, strSQLDel, new { dateDeleted = DateTime.Now, pageID = linkUrl.PageID });

                //We WILL NOT remove the download count here. we may want to view this in the future. Will have to handle in the admin function.
            }
        }

        public override void AddItem(LinkView item)
        {
            using (var scopeInstance = Connection.EnterUpdate())
                EnsureLinkExists(scopeInstance, item);
        }

        public override void DeleteItem(LinkView item)
        {
            _crudOperatorPage.DeleteWhere(
                Connection,
                new
                    {
                        ID = item.PageID, 
                        SiteID = item.SiteID
                    });
        }
    }
}
