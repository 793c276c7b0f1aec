/*
 * Reads and deletes the stored content of many linked pages at once, in batches of at most 950
 * page IDs. Both operations hold one update scope from the connection across all of their batches.
 * Reads join each page with its site, online and content rows and map every row to a LinkContent.
 * Deletes remove the content rows first and then mark the same links' pages as modified in that
 * scope.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Batch;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Helper;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Model.View;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Batch
{
    public class LinkListContentStorage : ILinkListContentStorage
    {
        /// <summary>
        /// Owns no scope itself: every public method opens its own scope from this connection and
        /// disposes it before returning.
        /// </summary>
        readonly IScopeConnection _scopeConnection;

        internal LinkListContentStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        protected IScopeConnection Connection => _scopeConnection;

        /// <summary>
        /// Iterator method, so no scope is entered until enumeration starts, and the scope stays
        /// open until enumeration ends or the enumerator is disposed. The query text is built once
        /// and reused for every batch.
        /// </summary>
        public IEnumerable<LinkContent> FetchItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            LinkContentView oView;
            LinkContent oContent = null;

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                string strQuery = MakeDTOFetchQuery();

                foreach (IEnumerable<ILinkIDEquate> enumLinkPart in CollectionHelper.Partition(enumLinks, 950))
                {
                    // Only the parameter object changes per batch, so 2000 links give three
                    // queries with 950, 950 and 100 IDs.
                    dynamic dynParams = MakeWHEREParams(enumLinkPart);

                    foreach (dynamic oRow in DTOMacro.FetchAll<LinkContentView>(scopeInstance, strQuery, dynParams))
                    {
                        oView = oRow;

                        oContent = LinkViewMapper.ToDTO(oView);
                        yield return oContent;
                    }
                }
            }
        }

        /// <summary>
        /// The input is enumerated twice, once for batching and once for the modified-page update.
        /// </summary>
        public void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                string strQuery = @"DELETE FROM OnlineContent WHERE PageID IN @pageIDList";

                foreach (IEnumerable<ILinkIDEquate> enumLinkPart in CollectionHelper.Partition(enumLinks, 950))
                {
                    DTOMacro.Execute(scopeInstance, strQuery, (object) new { pageIDList = enumLinkPart.Select(p => p.PageID) });
                }

                // Runs after every batch's delete and in the same scope, so pages are marked
                // modified only once their content rows are gone.
                PageStorageOperations.UpdateLinkPagesModified(scopeInstance, enumLinks);
            }
        }

        string MakeDTOFetchQuery()
        {
            return MakeFetchQuery(
                @" Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.Name			        as Name,
                    SiteOnline.URL		        as OnlineSitePath,
                    PageOnline.Path		        as OnlinePagePath,
                    OnlineContent.ContentHTML   as ContentHTML,
                    OnlineContent.ContentText   as ContentText,
                    Page.DateModified		    as DateModified"
            );
        }

        /// <summary>
        /// Page and Site are inner-joined, so a page without a site row is never returned. The
        /// online and content joins are LEFT joins, so a page without those rows still comes back,
        /// with null values in those columns.
        /// </summary>
        string MakeFetchQuery(string strItems)
        {
            StringBuilder stb = new StringBuilder();

            stb.AppendLine("SELECT");
            stb.AppendLine(strItems);
            stb.AppendLine(
                @"FROM Page
                                    JOIN Site ON (Site.ID = Page.SiteID)
                                    LEFT JOIN SiteOnline ON (SiteOnline.SiteID = Site.ID)
		                            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
		                            LEFT JOIN OnlineContent ON (OnlineContent.PageID = Page.ID)"
            );

            stb.AppendLine(@"WHERE Page.ID IN @pageIDList");

            return stb.ToString();
        }

        object MakeWHEREParams(IEnumerable<ILinkIDEquate> enumLinks)
        {
            dynamic dynParams = new ExpandoObject();

            // Select is lazy, so the IDs are read from the batch only when the query consumes the
            // parameter.
            dynParams.pageIDList = enumLinks.Select(p => p.PageID);

            return dynParams;
        }
    }
}
