/*
 * Base class for link-view updaters: subclasses decide what adding or deleting a link or item
 * means for their view, while the shared code here updates a page's rating and creates missing
 * site and page rows. Every derived class reaches the same connection through Connection. The
 * folder and tag updaters open an update scope, call EnsureLinkExists, then write their own rows,
 * so the Page row exists before anything refers to it.
 */
using System;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.LinkView.Update
{
    using LinkView = Linker.Storage.Contract.Model.Composite.LinkView;
    /// <summary>
    ///     Contains the code to update the tables when there are additions and deletions in the link/list view.
    /// </summary>
    public abstract class LinkViewUpdate : ILinkViewUpdate
    {
        /// <summary>
        /// Shared by all operations; set once in the constructor and never replaced.
        /// </summary>
        private readonly IScopeConnection _scopeConnection;

        public abstract void AddLink(ILinkID linkEdit);

        public abstract void DeleteLink(ILinkID linkUrl);

        public abstract void AddItem(LinkView item);

        public abstract void DeleteItem(LinkView item);

        internal LinkViewUpdate(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        protected IScopeConnection Connection
        {
            get { return _scopeConnection; }
        }

        /// <summary>
        ///     Update the item. Only least modified value is updated.
        /// </summary>
        /// <param name="item">The input item being updated.</param>
        public void UpdateItem(LinkView item)
        {
            // Rating and DateModified are overwritten while ClientVersion is bumped by one in SQL,
            // so a row at version 4 becomes 5 per call; the @Rateing name must match the anonymous
            // property below.
            string strSQLTemplate =
                @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID = @PageID AND SiteID = @SiteID";

            using (var scopeInstance = _scopeConnection.EnterUpdate())
                DTOMacro.Execute(
                    scopeInstance,
                    strSQLTemplate,
                    new
                        {
                            Rateing = item.Rating, 
                            LastModified = DateTime.Now, 
                            PageID = item.PageID, 
                            SiteID = item.SiteID
                        });
        }

        /// <summary>
        /// The site is fetched or inserted first because CreatePage takes the SiteEntity; the page
        /// is then looked up by both ID and SiteID, so the same page ID under another site counts
        /// as missing and is inserted.
        /// </summary>
        internal void EnsureLinkExists(IScopeInstance scopeInstance, LinkView item)
        {
            ICRUDOperator<PageEntity> crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(_scopeConnection);

            ICRUDOperator<SiteEntity> crudOperatorSite = CRUDOperatorCache.Operator<SiteEntity>(_scopeConnection);
            SiteEntity dtoSite = crudOperatorSite.FetchSingle(_scopeConnection, new { ID = item.SiteID });
            if (dtoSite == null)
            {
                dtoSite = LinkMapper.CreateSite(item.SiteID, item.SitePath);
                crudOperatorSite.Insert(_scopeConnection, dtoSite);
            }

            PageEntity dtoPage =
                crudOperatorPage.FetchSingle(_scopeConnection, new { ID = item.PageID, SiteID = item.SiteID });
            if (dtoPage == null)
            {
                dtoPage = LinkMapper.CreatePage(dtoSite, item.PageID, item.PagePath);
                dtoPage.Name = item.Name;
                crudOperatorPage.Insert(_scopeConnection, dtoPage);
            }
        }
    }
}
