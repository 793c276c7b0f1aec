/*
 * Syncs links, each a Page row under a Site row, with the page's versions standing for the whole
 * link. A push fetch joins Page to Site, and a completed push clears the pending counters of both
 * rows. A pull first checks the page's own counter and skips pages that are pending. It then
 * either marks the page deleted, or writes the Site row (unless the site is pending) followed by
 * the Page row. All statements of one call share a single scope instance.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// Sync of links: a Page row with its Site row. A link waits for push when either row has a
    /// change; the versions are those of the page. Pulled links never overwrite a page with a change
    /// waiting for push
    /// </summary>
    public class LinkSyncStorage : SyncStorageBase, ILinkStorage
    {
        /// <summary>
        /// The inherited helpers (FetchClientVersion, SyncMaxServerVersion,
        /// MarkOutsideServerVersion) act on the Page table alone, with the default live condition
        /// DateDeleted IS NULL.
        /// </summary>
        internal LinkSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, PageTable.TableName)
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted
        /// </summary>
        public IEnumerable<LinkSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                // The inner join leaves out any page without a matching Site row. A page that is
                // in step is still returned when its site is pending. The aliases carry the names
                // of the LinkSync properties that SyncPullUpdate reads back.
                return DTOMacro.FetchAll<LinkSync>(scopeInstance,
                    @"SELECT Page.ID AS Page_ID, Page.Path AS Page_Path, Page.Name AS Page_Name, Page.Description AS Page_Description,
                             Page.Rating AS Page_Rating, Page.DateExpires AS Page_Expires, Page.DateLastClick AS Page_LastClick,
                             Site.ID AS Site_ID, Site.Path AS Site_Path, Site.Description AS Site_Description, Site.Rating AS Site_Rating,
                             (Page.DateDeleted IS NOT NULL) AS Deleted, Page.ServerVersion AS ServerVersion
                      FROM Page JOIN Site ON (Site.ID = Page.SiteID)
                      WHERE Page.ClientVersion > 0 OR Site.ClientVersion > 0
                      ORDER BY Page.DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<LinkKeySync> enumLinkIDs)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (LinkKeySync linkKey in enumLinkIDs)
                {
                    // The SiteID condition means a key whose page sits under another site leaves
                    // the page unchanged.
                    DTOMacro.Execute(scopeInstance, "UPDATE Page SET ClientVersion = 0 WHERE ID = @PageID AND SiteID = @SiteID", new { linkKey.PageID, linkKey.SiteID });
                    // Runs for every key whether or not the page update matched, so the site's
                    // counter is zeroed once any page with this SiteID is pushed.
                    DTOMacro.Execute(scopeInstance, "UPDATE Site SET ClientVersion = 0 WHERE ID = @SiteID", new { linkKey.SiteID });
                }
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<LinkSync> enumLinks)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (LinkSync link in enumLinks)
                {
                    // The page is looked up by both IDs, so a page ID found under a different site
                    // also yields null and leads to the insert branch.
                    int? intClientVersion = FetchClientVersion(scopeInstance, "ID = @Page_ID AND SiteID = @Site_ID", new { link.Page_ID, link.Site_ID });
                    // A null int? compares as false, so missing rows fall through: null and 0 go
                    // on, while 2 skips the link.
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    // One timestamp serves as the created, modified and deleted date, so the three
                    // agree within one link.
                    DateTime dateChange = DateTime.Now;
                    // A single parameter object feeds every statement below, and each statement
                    // uses only the names it needs. ToDb keeps the bits, so ulong.MaxValue is
                    // stored as -1.
                    var param = new
                    {
                        link.Page_ID, link.Page_Path, link.Page_Name, link.Page_Description, link.Page_Rating, link.Page_Expires, link.Page_LastClick,
                        link.Site_ID, link.Site_Path, link.Site_Description, link.Site_Rating,
                        dateChange, dateDeleted = link.Deleted ? dateChange : (DateTime?)null, serverVersion = ToDb(link.ServerVersion)
                    };
                    // This branch only updates: when no local page exists the UPDATE matches
                    // nothing, so no row is created and the Site row is not touched.
                    if (link.Deleted)
                    {
                        // A delete carries no path: the page is only marked deleted, and leaves the server's version count
                        DTOMacro.Execute(scopeInstance, "UPDATE Page SET DateModified = @dateChange, DateDeleted = @dateDeleted, ServerVersion = NULL WHERE ID = @Page_ID AND SiteID = @Site_ID", param);
                        continue;
                    }
                    // The site's counter is read on its own, because the page's check above says
                    // nothing about its site.
                    int? intSiteVersion = DTOMacro.FetchSingle<int?>(scopeInstance, "SELECT ClientVersion FROM Site WHERE ID = @Site_ID", param);
                    // A null result means no Site row exists yet; it is inserted in step, with
                    // ClientVersion 0.
                    if (intSiteVersion == null)
                    {
                        DTOMacro.Execute(scopeInstance,
                            "INSERT INTO Site (ID, Path, Description, Rating, DateCreated, DateModified, ServerVersion, ClientVersion) " +
                            "VALUES (@Site_ID, @Site_Path, @Site_Description, @Site_Rating, @dateChange, @dateChange, @serverVersion, 0)", param);
                    }
                    else if (intSiteVersion == 0)
                    {
                        // Reached only when the site is in step. A pending site (counter above 0)
                        // keeps its local values, while the page below is still written. The site
                        // takes the page's server version.
                        DTOMacro.Execute(scopeInstance,
                            "UPDATE Site SET Path = @Site_Path, Description = @Site_Description, Rating = @Site_Rating, " +
                            "DateModified = @dateChange, ServerVersion = @serverVersion WHERE ID = @Site_ID", param);
                    }
                    // Deleted links returned above, so dateDeleted is null here. The UPDATE
                    // therefore clears DateDeleted and revives a page that was deleted locally and
                    // already pushed.
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO Page (ID, SiteID, Path, Name, Description, Rating, DateExpires, DateLastClick, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@Page_ID, @Site_ID, @Page_Path, @Page_Name, @Page_Description, @Page_Rating, @Page_Expires, @Page_LastClick, " +
                          "@dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : "UPDATE Page SET Path = @Page_Path, Name = @Page_Name, Description = @Page_Description, Rating = @Page_Rating, " +
                          "DateExpires = @Page_Expires, DateLastClick = @Page_LastClick, DateModified = @dateChange, DateDeleted = @dateDeleted, " +
                          "ServerVersion = @serverVersion WHERE ID = @Page_ID AND SiteID = @Site_ID", param);
                }
            }
        }
    }
}
