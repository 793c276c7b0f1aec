using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Persistence.Model.View;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Relation
{
    /// <summary>
    /// Link identities for the online checker: links not yet checked or due again, check locks
    /// (CheckLock rows) that keep a link from being queued twice, and clicks
    /// </summary>
    public class LinkIDStorage
    {
        #region Members

        readonly IScopeConnection _scopeConnection;

        const string LINK_QUERY =
            @"SELECT Site.ID AS SiteID, Site.Path AS SitePath, Page.ID AS PageID, Page.Path AS PagePath
              FROM Page
                  JOIN Site ON (Site.ID = Page.SiteID)
                  LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID) ";

        const string LIVE_UNLOCKED =
            @"Page.DateDeleted IS NULL
              AND Page.ID NOT IN (SELECT LockID FROM CheckLock WHERE LockEntity = @lockPage) ";

        #endregion

        #region Constructor

        internal LinkIDStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Records now as the link's last click
        /// </summary>
        public void UpdateLinkClicked(ILinkIDEquate linkID)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, "UPDATE Page SET DateLastClick = @dateClick WHERE ID = @pageID AND SiteID = @siteID",
                    new { dateClick = DateTime.Now, pageID = linkID.PageID, siteID = linkID.SiteID });
            }
        }

        /// <summary>
        /// Live links whose site uses the icon path
        /// </summary>
        public IEnumerable<LinkURL> FetchSiteIconLinks(string iconPath)
        {
            return FetchLinks(LINK_QUERY + "JOIN SiteOnline ON (SiteOnline.SiteID = Site.ID) WHERE Page.DateDeleted IS NULL AND SiteOnline.IconPath = @iconPath",
                new { iconPath });
        }

        /// <summary>
        /// Live, unlocked links never checked
        /// </summary>
        public IEnumerable<LinkURL> GetUncheckedLinks()
        {
            return FetchLinks(LINK_QUERY + "WHERE " + LIVE_UNLOCKED + "AND PageOnline.DateLastCheck IS NULL",
                new { lockPage = CheckLockConstant.Page });
        }

        /// <summary>
        /// Live, unlocked links of the folder never checked; with bIncludeInvalid also those whose
        /// last check failed (error, time-out, missing, offline)
        /// </summary>
        public IEnumerable<LinkURL> GetUncheckedFolderLinks(Guid guidFolderID, bool bIncludeInvalid)
        {
            return FetchLinks(LINK_QUERY +
                "JOIN FolderPage ON (FolderPage.PageID = Page.ID AND FolderPage.DateDeleted IS NULL) " +
                "WHERE " + LIVE_UNLOCKED + "AND FolderPage.FolderID = @folderID " +
                "AND (PageOnline.DateLastCheck IS NULL OR (@includeInvalid = 1 AND PageOnline.OnlineStatus IN @invalidStates))",
                new
                {
                    lockPage = CheckLockConstant.Page,
                    folderID = guidFolderID,
                    includeInvalid = bIncludeInvalid ? 1 : 0,
                    invalidStates = new[] { (int)OnlineState.Error, (int)OnlineState.TimeOut, (int)OnlineState.Missing, (int)OnlineState.Offline }
                });
        }

        /// <summary>
        /// Live, unlocked links never checked or last checked before now minus the window, oldest first
        /// </summary>
        public IEnumerable<LinkURL> GetLinksToCheck(TimeSpan spanWindow)
        {
            return FetchLinks(LINK_QUERY + "WHERE " + LIVE_UNLOCKED +
                "AND (PageOnline.DateLastCheck IS NULL OR PageOnline.DateLastCheck < @dateBefore) ORDER BY PageOnline.DateLastCheck",
                new { lockPage = CheckLockConstant.Page, dateBefore = DateTime.Now - spanWindow });
        }

        /// <summary>
        /// The oldest last check of a live link, or null when none was checked
        /// </summary>
        public DateTime? GetOldestCheck()
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchSingle<DateTime?>(scopeInstance,
                    "SELECT MIN(PageOnline.DateLastCheck) FROM PageOnline JOIN Page ON (Page.ID = PageOnline.PageID AND Page.SiteID = PageOnline.SiteID) " +
                    "WHERE Page.DateDeleted IS NULL");
            }
        }

        /// <summary>
        /// Locks the links against being queued again until reset
        /// </summary>
        public void SetCheckLock(IEnumerable<LinkURL> enumLinks)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (LinkURL linkUrl in enumLinks)
                {
                    DTOMacro.Execute(scopeInstance,
                        "INSERT INTO CheckLock (LockEntity, LockID) SELECT @lockPage, @pageID " +
                        "WHERE NOT EXISTS (SELECT 1 FROM CheckLock WHERE LockEntity = @lockPage AND LockID = @pageID)",
                        new { lockPage = CheckLockConstant.Page, pageID = linkUrl.PageID });
                }
            }
        }

        /// <summary>
        /// Releases the link's check lock
        /// </summary>
        public void ResetCheckLock(ILinkIDEquate linkID)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, "DELETE FROM CheckLock WHERE LockEntity = @lockPage AND LockID = @pageID",
                    new { lockPage = CheckLockConstant.Page, pageID = linkID.PageID });
            }
        }

        /// <summary>
        /// Every page row with its site, deleted or not
        /// </summary>
        public IEnumerable<LinkURL> GetAllLinks()
        {
            return FetchLinks(LINK_QUERY, null);
        }

        /// <summary>
        /// Removes the page row; rows depending on it go with the orphan clean-up
        /// </summary>
        public void DeleteLinkPage(ILinkID linkID)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, "DELETE FROM Page WHERE ID = @pageID AND SiteID = @siteID",
                    new { pageID = linkID.PageID, siteID = linkID.SiteID });
            }
        }

        IEnumerable<LinkURL> FetchLinks(string strQuery, object param)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                return DTOMacro.FetchAll<LinkURLView>(scopeInstance, strQuery, param).Select(o => new LinkURL(o)).ToList();
            }
        }

        #endregion
    }
}
