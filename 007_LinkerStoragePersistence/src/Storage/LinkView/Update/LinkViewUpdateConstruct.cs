/*
 * Keeps the Page table in step with a total list build: adding an item creates its site and page
 * rows when missing, and deleting a link or item removes the Page row outright rather than marking
 * it deleted. Adding a link has no effect here.
 */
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
    ///     Contains the code to update the Model.Link table when we are creating a total search list of links.
    /// </summary>
    public class LinkViewUpdateConstruct : LinkViewUpdate
    {
        /// <summary>
        /// Page operator taken from the cache once per instance and reused by both delete methods.
        /// </summary>
        private readonly ICRUDOperator<PageEntity> _crudOperatorPage;

        internal LinkViewUpdateConstruct(IScopeConnection scopeConnection) : base(scopeConnection)
        {
            _crudOperatorPage = CRUDOperatorCache.Operator<PageEntity>(Connection);
        }

        public override void AddLink(ILinkID linkEdit)
        {
            //Do nothing.
        }

        /// <summary>
        /// Deletes every Page row matching both the page ID and the site ID; a matching page ID
        /// under a different site is left alone.
        /// </summary>
        public override void DeleteLink(ILinkID linkUrl)
        {
            _crudOperatorPage.DeleteWhere(
                Connection,
                new
                    {
                        ID = linkUrl.PageID, 
                        SiteID = linkUrl.SiteID
                    });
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
