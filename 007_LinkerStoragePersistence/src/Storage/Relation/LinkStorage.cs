/*
 * Loads, saves and updates links, each identified by a page ID and a site ID, along with their
 * online state, log entries, notes, meta entries and content. Every table is reached through a
 * CRUD operator or through DTOMacro SQL on one shared scope connection. Most reads run under
 * EnterLock and most writes under EnterUpdate. OpenLink and OpenCreateLink map Page, Site,
 * PageOnline and SiteOnline rows onto a LinkEdit through LinkMapper, and SaveLink writes them back
 * in an order where each step uses the previous one's entity. Bulk updates run in partitions of
 * 950, and the rating and modified updates also set DateModified and increment ClientVersion.
 */
namespace Linker.Storage.Persistence.Storage.Relation
{
    #region NAMESPACES

    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Text;

    using Linker.Storage.Contract.Interface.Common;
    using Linker.Storage.Contract.Interface.Storage.Relation;
    using Linker.Storage.Contract.Model;
    using Linker.Storage.Contract.Model.Composite;
    using Linker.Storage.Contract.Constant;
    using Linker.Storage.Persistence.Helper;
    using Linker.Storage.Persistence.Mapper;
    using Linker.Storage.Persistence.Model.Table;
    using Linker.Storage.Contract.Structure;
    using WelmeLio.Core.Data.Model.Extensions;
    using WelmeLio.Core.Data.Model.ModelDTO.Composite;
    using WelmeLio.Core.Data.Persistance.CRM.Helper;
    using WelmeLio.Core.Data.Persistance.CRM.Interface;
    using WelmeLio.Core.Data.Persistance.CRM.Macro;

    #endregion

    /// <summary>
    /// Implements ILinkStorage over one scope connection; every method uses the operators built in
    /// the constructor and opens its own lock or update scope per call.
    /// </summary>
    public class LinkStorage : ILinkStorage
    {
        #region MEMBERS

        /// <summary>
        /// Scope connection shared by every operator call and every DTOMacro statement in this
        /// class; each lock or update scope is entered on it per method call.
        /// </summary>
        private readonly IScopeConnection           _scopeConnection;
        /// <summary>
        /// One CRUD operator per entity type; all of them are taken from CRUDOperatorCache for the
        /// same scope connection in the constructor and are not replaced afterwards.
        /// </summary>
        private readonly ICRUDOperator<PageEntity>      _crudOpPage;
        private readonly ICRUDOperator<SiteEntity>      _crudOpSite;
        private readonly ICRUDOperator<PageOnlineEntity> _crudOpPageOnline;
        private readonly ICRUDOperator<SiteOnlineEntity> _crudOpSiteOnline;
        private readonly ICRUDOperator<PageLogEntity>    _crudOpPageLog;
        private readonly ICRUDOperator<PageNoteEntity>      _crudOpPageNote;
        private readonly ICRUDOperator<OnlineMetaEntity>    _crudOpOnlineMeta;
        private readonly ICRUDOperator<OnlineContentEntity> _crudOpOnlineContent;

        #endregion

        #region CTOR

        /// <summary>
        /// Internal, so instances are created inside this assembly; all nine operators are resolved
        /// here, before any load or save can run.
        /// </summary>
        internal LinkStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection    = scopeConnection;
            _crudOpPage         = CRUDOperatorCache.Operator<PageEntity>(_scopeConnection);
            _crudOpSite         = CRUDOperatorCache.Operator<SiteEntity>(_scopeConnection);
            _crudOpPageOnline   = CRUDOperatorCache.Operator<PageOnlineEntity>(_scopeConnection);
            _crudOpSiteOnline   = CRUDOperatorCache.Operator<SiteOnlineEntity>(_scopeConnection);
            _crudOpPageLog      = CRUDOperatorCache.Operator<PageLogEntity>(_scopeConnection);
            _crudOpPageNote     = CRUDOperatorCache.Operator<PageNoteEntity>(_scopeConnection);
            _crudOpOnlineMeta   = CRUDOperatorCache.Operator<OnlineMetaEntity>(_scopeConnection);
            _crudOpOnlineContent = CRUDOperatorCache.Operator<OnlineContentEntity>(_scopeConnection);
        }

        #endregion

        #region ILINKSTORAGE - LOAD/SAVE

        /// <summary>
        /// Wraps the URL text in a LinkURL and uses the ILinkID overload, so the result and null
        /// rules are the same.
        /// </summary>
        public LinkEdit OpenLink(string strURL)
        {
            return OpenLink(new LinkURL(strURL));
        }

        /// <summary>
        /// Returns null when linkUrl is null or no Page row matches both IDs; otherwise it returns
        /// a LinkEdit filled from whichever Site, PageOnline and SiteOnline rows exist.
        /// </summary>
        public LinkEdit OpenLink(ILinkID linkUrl)
        {
            if (linkUrl == null)
                return null;

            LinkEdit linkOpen = null;

            using (_scopeConnection.EnterLock())
            {
                // The key holds both the page ID and the site ID, so a page ID stored under
                // another site does not match.
                PageEntity pageModel = _crudOpPage.FetchSingle(_scopeConnection, new { ID = linkUrl.PageID, linkUrl.SiteID }) as PageEntity;

                if (pageModel != null)
                {
                    linkOpen = new LinkEdit(linkUrl);
                    LinkMapper.UpdateDTO(pageModel, linkOpen.Page);
                }

                // Is non-null only when the page row was found, so the site and online rows are
                // read only for an existing page.
                if (linkOpen != null)
                {
                    // The site key is read from the LinkEdit built from linkUrl, not from the page
                    // entity.
                    SiteEntity siteModel = _crudOpSite.FetchSingle(_scopeConnection, new { linkOpen.Site.ID }) as SiteEntity;

                    if (siteModel != null)
                        LinkMapper.UpdateDTO(siteModel, linkOpen.Site);

                    PageOnlineEntity pageOnlineModel = _crudOpPageOnline.FetchSingle(_scopeConnection, new { PageID = linkOpen.Page.ID, SiteID = linkOpen.Site.ID }) as PageOnlineEntity;

                    if (pageOnlineModel != null)
                    {
                        // EnsureOnline is called before PageOnline is mapped, and again before
                        // SiteOnline, because either online row may exist without the other.
                        linkOpen.EnsureOnline();
                        LinkMapper.UpdateDTO(pageOnlineModel, linkOpen.PageOnline);
                    }

                    SiteOnlineEntity siteOnlineModel = _crudOpSiteOnline.FetchSingle(_scopeConnection, new { SiteID = linkOpen.Site.ID }) as SiteOnlineEntity;

                    if (siteOnlineModel != null)
                    {
                        linkOpen.EnsureOnline();
                        LinkMapper.UpdateDTO(siteOnlineModel, linkOpen.SiteOnline);
                    }
                }
            }

            return linkOpen;
        }

        /// <summary>
        /// Wraps the URL text in a LinkURL and uses the ILinkID overload.
        /// </summary>
        public LinkEdit OpenCreateLink(string strURL, out bool linkCreated)
        {
            return OpenCreateLink(new LinkURL(strURL), out linkCreated);
        }

        /// <summary>
        /// Unlike OpenLink, returns a LinkEdit for any non-null linkUrl; linkCreated is true when
        /// no Page row matched. Nothing is written here, so a new link exists only in memory until
        /// SaveLink runs.
        /// </summary>
        public LinkEdit OpenCreateLink(ILinkID linkUrl, out bool linkCreated)
        {
            if (linkUrl == null) { linkCreated = false; return null; }
            LinkEdit linkOpen = new LinkEdit(linkUrl);

            using (_scopeConnection.EnterLock())
            {
                PageEntity pageModel = _crudOpPage.FetchSingle(_scopeConnection, new { ID = linkUrl.PageID, linkUrl.SiteID }) as PageEntity;

                if (pageModel != null)
                {
                    LinkMapper.UpdateDTO(pageModel, linkOpen.Page);
                    linkCreated = false;
                }
                else
                    linkCreated = true;

                // Runs whether or not the page was found, so a new page on a known site still gets
                // the stored site data.
                SiteEntity siteModel = _crudOpSite.FetchSingle(_scopeConnection, new { ID = linkUrl.SiteID }) as SiteEntity;

                if (siteModel != null)
                    LinkMapper.UpdateDTO(siteModel, linkOpen.Site);

                PageOnlineEntity pageOnlineModel = _crudOpPageOnline.FetchSingle(_scopeConnection, new { linkUrl.PageID, linkUrl.SiteID }) as PageOnlineEntity;

                if (pageOnlineModel != null)
                {
                    linkOpen.EnsureOnline();
                    LinkMapper.UpdateDTO(pageOnlineModel, linkOpen.PageOnline);
                }

                SiteOnlineEntity siteOnlineModel = _crudOpSiteOnline.FetchSingle(_scopeConnection, new { linkUrl.SiteID }) as SiteOnlineEntity;

                if (siteOnlineModel != null)
                {
                    linkOpen.EnsureOnline();
                    LinkMapper.UpdateDTO(siteOnlineModel, linkOpen.SiteOnline);
                }
            }

            return linkOpen;
        }

        /// <summary>
        /// Writes site, then page, then the online rows, all under one lock. The order matters:
        /// CreatePage takes the site entity and CreatePageOnline takes the page entity, so a page
        /// cannot be built before its site entity exists.
        /// </summary>
        public void SaveLink(LinkEdit linkSave)
        {
            using (_scopeConnection.EnterLock())
            {
                // Each FetchUpdate gets a key, a factory used to build a new entity, a NeedsUpdate
                // comparison and the mapping that copies LinkEdit values onto the entity. The
                // returned SiteEntity is kept for the page and site-online factories below.
                SiteEntity siteModel = _crudOpSite.FetchUpdate(_scopeConnection, new
                    {
                        linkSave.Site.ID
                    },
                    ()    => LinkMapper.CreateSite(linkSave.Site.ID, linkSave.Site.Path),
                    dto   => LinkCompare.NeedsUpdate(linkSave.Site, dto),
                    dto   => LinkMapper.UpdateEntity(linkSave.Site, dto)
                );

                // Keyed by page ID and site ID together, the same pair OpenLink reads with; the
                // factory links the new page to siteModel from the step above.
                PageEntity pageModel = _crudOpPage.FetchUpdate(_scopeConnection, new
                    {
                        linkSave.Page.ID,
                        SiteID = linkSave.Site.ID
                    },
                    ()    => LinkMapper.CreatePage(siteModel, linkSave.Page.ID, linkSave.Page.Path),
                    dto   => LinkCompare.NeedsUpdate(linkSave.Page, dto),
                    dto   => LinkMapper.UpdateEntity(linkSave.Page, dto)
                );

                // The online rows are written only when the LinkEdit reports online data, for
                // example after EnsureOnline ran while it was being loaded.
                if (linkSave.HasOnline())
                {
                    _crudOpSiteOnline.FetchUpdate(_scopeConnection, new
                        {
                            SiteID = linkSave.Site.ID
                        },
                        ()     => LinkMapper.CreateSiteOnline(siteModel),
                        dto    => LinkCompare.NeedsUpdate(linkSave.SiteOnline, dto),
                        dto    => LinkMapper.UpdateEntity(linkSave.SiteOnline, dto)
                    );
                    // This call passes only a factory and an updater, with no NeedsUpdate
                    // comparison.
                    _crudOpPageOnline.FetchUpdate(_scopeConnection, new
                        {
                            PageID = linkSave.Page.ID,
                            SiteID = linkSave.Site.ID
                        },
                        ()    => LinkMapper.CreatePageOnline(pageModel),
                        dto   => LinkMapper.UpdateEntity(linkSave.PageOnline, dto)
                    );
                }
            }
        }

        /// <summary>
        /// Deletes the Page rows that match both the page ID and the site ID of linkID.
        /// </summary>
        public void DeleteLink(ILinkID linkID)
        {
            _crudOpPage.DeleteWhere(_scopeConnection, new
            {
                ID = linkID.PageID,
                linkID.SiteID
            });
        }

        public void UpdateLinkPageRating(ILinkID linkUrl, int? intRating)
        {
            string strQueryMove = @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID = @PageID AND SiteID = @SiteID";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, strQueryMove,
                    new 
                    { 
                        Rateing         = intRating,
                        LastModified    = System.DateTime.Now,
                        linkUrl.PageID, 
                        linkUrl.SiteID
                    }
                );
            }
        }

        /// <summary>
        /// Sets the same rating on many pages. Each partition runs one statement with its own
        /// DateTime.Now, so pages in different partitions can get slightly different DateModified
        /// values.
        /// </summary>
        public void UpdateLinkPageRating(IEnumerable<ILinkID> enumLinks, int? intRating)
        {
            string strQueryMove = @"UPDATE Page SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID IN @PageIDs";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // With 950-item partitions, 2000 links run three statements with IN lists of 950,
                // 950 and 100 page IDs.
                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQueryMove,
                        new
                        {
                            Rateing         = intRating,
                            LastModified    = System.DateTime.Now,                    
                            PageIDs         = enumPartition.Select(p => p.PageID)
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Sets the rating on the Site row of linkUrl, with the same DateModified and ClientVersion
        /// updates as the page variant.
        /// </summary>
        public void UpdateLinkSiteRating(ILinkID linkUrl, int? intRating)
        {
            string strQueryMove = @"UPDATE Site SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID = @SiteID";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, strQueryMove,
                    new
                    { 
                        Rateing         = intRating,
                        LastModified    = System.DateTime.Now,                    
                        linkUrl.SiteID 
                     }
                );
            }
        }

        /// <summary>
        /// Builds the IN list from each link's SiteID; several links on one site put that ID in a
        /// partition more than once, which still updates the row once per statement.
        /// </summary>
        public void UpdateLinkSiteRating(IEnumerable<ILinkID> enumLinks, int? intRating)
        {
            string strQueryMove = @"UPDATE Site SET
                                Rating          = @Rateing,
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID IN @SiteIDs";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQueryMove,
                        new
                        {
                            Rateing         = intRating,
                            LastModified    = System.DateTime.Now,
                            SiteIDs         = enumPartition.Select(p => p.SiteID)
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Only stamps DateModified and increments ClientVersion on the given pages, one statement
        /// per partition.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<ILinkID> enumLinks)
        {
            string strQueryMove = @"UPDATE Page SET
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID IN @PageIDs";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQueryMove,
                        new
                        {
                            LastModified    = System.DateTime.Now,
                            PageIDs         = enumPartition.Select(p => p.PageID)
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Touches every page linked to any of the tags through TagPage; TagPage rows are matched
        /// whatever their DateDeleted. A page tagged with two tags that fall in different
        /// partitions has its ClientVersion incremented twice.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<Tag> enumTags)
        {
            string strQueryMove = @"UPDATE Page SET
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID IN (SELECT PageID FROM TagPage WHERE TagID IN @tagIDs)";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var enumPartition in enumTags.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQueryMove,
                        new
                        {
                            LastModified    = System.DateTime.Now,
                            tagIDs          = enumPartition.Select(p => p.ID)
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Same as the tag variant, but goes through FolderPage, so a page filed in folders from
        /// two partitions is incremented once per partition.
        /// </summary>
        public void UpdateLinksModified(IEnumerable<Folder> enumFolders)
        {
            string strQueryMove = @"UPDATE Page SET
                                DateModified    = @LastModified,
                                ClientVersion   = ClientVersion + 1
                            WHERE
                                ID IN (SELECT PageID FROM FolderPage WHERE FolderID IN @folderIDs)";

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (var enumPartition in enumFolders.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQueryMove,
                        new
                        {
                            LastModified    = System.DateTime.Now,
                            folderIDs       = enumPartition.Select(p => p.ID)
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Returns the value that ChangeDTOC.GetCheck derives from the latest DateModified of the
        /// page while it is not deleted and its latest DateDeleted, read from the joined query for
        /// one page ID and site ID.
        /// </summary>
        public long? FetchLastChangeID(ILinkID linkUrl)
        {
            long? nMaximumCheck = null;

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                #region SQL
                // The two MAX columns go in front of the shared FROM and WHERE text from
                // GetScopeSourceQuery; a deleted page contributes NULL to LastModified but a value
                // to LastDeleted.
                string strQueryGet = MakeFetchQuery(
                    @"MAX(CASE WHEN Page.DateDeleted IS NULL THEN Page.DateModified ELSE NULL END) AS LastModified,
	                                            MAX(Page.DateDeleted) AS LastDeleted"
                );
                #endregion
                // An ExpandoObject lets AddWHEREParams add PageID and SiteID as members by name;
                // it is cast back because FetchSingle is called with an ExpandoObject.
                dynamic dynParams = new ExpandoObject();


                AddWHEREParams(dynParams, linkUrl);

                nMaximumCheck = DTOMacro.FetchSingle<ChangeDTOC>(scopeInstance, strQueryGet, (ExpandoObject)dynParams).GetCheck();
            }

            return nMaximumCheck;
        }

        /// <summary>
        /// Updates every SiteOnline row whose IconPath equals iconPath, so several sites sharing
        /// one icon path change together.
        /// </summary>
        public void UpdateSiteIcon(string iconPath, IconOnlineState iconStatus)
        {
            string strQueryUpdate = null;

            // NotUpdated, ProcessFailed and NoLongerExists keep IconPath; any other status also
            // clears IconPath to NULL, after which those rows no longer match this path on a later
            // call.
            if (iconStatus == IconOnlineState.NotUpdated || iconStatus == IconOnlineState.ProcessFailed || iconStatus == IconOnlineState.NoLongerExists)
            {
                strQueryUpdate = @"UPDATE SiteOnline SET
                                        IconStatus      = @IconStatus,
                                        DateModified    = @LastModified
                                    WHERE
                                        IconPath        = @IconPath";
            }
            else
            {
                strQueryUpdate = @"UPDATE SiteOnline SET
                                        IconStatus      = @IconStatus,
                                        IconPath        = NULL,
                                        DateModified    = @LastModified
                                    WHERE
                                        IconPath        = @IconPath";
            }

            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(
                    scopeInstance,
                    strQueryUpdate, 
                    new
                    {
                        IconPath       = iconPath,
                        LastModified   = System.DateTime.Now,
                        IconStatus     = iconStatus
                    }
                );
            }
        }

        /// <summary>
        /// Counts pages that are not deleted and that have at least one non-deleted FolderPage or
        /// TagPage row. A page in both a folder and a tag counts once, because the IN tests filter
        /// Page rows instead of joining them, and the inner join leaves out pages whose Site row is
        /// missing.
        /// </summary>
        public int? FetchCount()
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                #region SQL
                string strQueryGet = @"SELECT COUNT(Page.ID)
                          FROM Page JOIN Site ON (Site.ID = Page.SiteID)
                          WHERE 
                            Page.DateDeleted IS NULL AND
                            (
                                Page.ID IN (SELECT PageID FROM FolderPage WHERE DateDeleted IS NULL) OR
                                Page.ID IN (SELECT PageID FROM TagPage WHERE DateDeleted IS NULL)
                            )";
                #endregion

                return DTOMacro.FetchSingle<int?>(scopeInstance, strQueryGet);
            }
        }

        #endregion

        #region ILINKSTORAGE - INFO

        /// <summary>
        /// Returns the page's log entries newest first, each mapped with linkUrl through
        /// OnlineMapper. Only PageID is used as a key here, not SiteID.
        /// </summary>
        public List<PageLog> FetchLog(ILinkID linkUrl)
        {
            List<PageLog> listLog = null;

            using (_scopeConnection.EnterLock())
            {
                // The WHERE and ORDER BY text is appended to the operator's own SELECT statement,
                // so it must use the PageLog column names.
                string strQuery = _crudOpPageLog.SelectStatement + @"
                        WHERE
                        PageID = @PageID
                        ORDER BY DateCreated DESC";

                listLog = _crudOpPageLog.FetchWhere(_scopeConnection, strQuery, new { linkUrl.PageID })
                    .Select(log => OnlineMapper.ToDTO(linkUrl, log)).ToList();
            }

            return listLog;
        }

        /// <summary>
        /// Null, empty or whitespace-only entries are dropped without writing anything.
        /// </summary>
        public void AddLog(ILinkID linkUrl, LogType logType, string strEntry)
        {
            if (string.IsNullOrWhiteSpace(strEntry))
                return;

            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageLog.Insert(_scopeConnection, OnlineMapper.CreateLog(linkUrl.PageID, logType, strEntry));
            }
        }

        /// <summary>
        /// Adds the same entry to every given link. Each partition is handed to Insert as one
        /// sequence of new log entities.
        /// </summary>
        public void AddLog(IEnumerable<ILinkID> enumLinks, LogType logType, string strEntry)
        {
            if (string.IsNullOrWhiteSpace(strEntry))
                return;

            using (_scopeConnection.EnterUpdate())
            {
                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    _crudOpPageLog.Insert(_scopeConnection, enumPartition.Select(link => OnlineMapper.CreateLog(link.PageID, logType, strEntry)));
                }
            }
        }

        /// <summary>
        /// Deletes log entries whose page is in enumLinks and whose type is in logTypes. Only the
        /// links are partitioned; the whole logTypes list is bound to every statement, and empty
        /// enumLinks runs no statement.
        /// </summary>
        public void ClearLog(IEnumerable<ILinkID> enumLinks, IEnumerable<LogType> logTypes)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                string strQuery = @"DELETE FROM PageLog WHERE PageID IN @pageIDList AND EntryType IN @logTypeList";

                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQuery, new { pageIDList = enumPartition.Select(p => p.PageID), logTypeList = logTypes });
                }
            }
        }

        #endregion

        #region ILINKSTORAGE - NOTE

        /// <summary>
        /// Looks the note up by page ID only and hands the result, which is null when no row
        /// matches, to OnlineMapper.ToDTO together with linkUrl.
        /// </summary>
        public PageNote FetchNote(ILinkID linkUrl)
        {
            using (_scopeConnection.EnterLock())
            {
                PageNoteEntity dto = _crudOpPageNote.FetchSingle(_scopeConnection, new { linkUrl.PageID }) as PageNoteEntity;

                return OnlineMapper.ToDTO(linkUrl, dto);
            }
        }

        /// <summary>
        /// Writes the note row keyed by page ID, building a new one with CreateNote when needed and
        /// copying the PageNote values through UpdateEntity.
        /// </summary>
        public void UpdateNote(PageNote pageNote)
        {
            using (_scopeConnection.EnterUpdate())
            {
                _crudOpPageNote.FetchUpdate(_scopeConnection, new
                    {
                        pageNote.PageID
                    },
                    ()    => OnlineMapper.CreateNote(pageNote.PageID),
                    dto   => OnlineMapper.UpdateEntity(pageNote, dto)
                );
            }
        }

        /// <summary>
        /// Passes the LinkNote as its ILinkID together with its Note text to the string overload
        /// below.
        /// </summary>
        public void UpdateNote(LinkNote linkUpdate)
        {
            UpdateNote((ILinkID)linkUpdate, linkUpdate.Note);
        }

        public void UpdateNote(ILinkID linkUrl, string strNote)
        {
            using (_scopeConnection.EnterUpdate())
            {
                // An empty string is stored as null, so "" and null leave the same value in Note.
                _crudOpPageNote.FetchUpdate(_scopeConnection, new
                    {
                        linkUrl.PageID
                    },
                    ()    => OnlineMapper.CreateNote(linkUrl.PageID),
                    dto   => dto.Note = string.IsNullOrEmpty(strNote) ? null : strNote
                );
            }
        }

        #endregion

        #region ILINKSTORAGE - META

        /// <summary>
        /// Returns the page's meta entries ordered by MetaID, each mapped with linkUrl.
        /// </summary>
        public List<OnlineMeta> FetchMeta(ILinkID linkUrl)
        {
            List<OnlineMeta> listMeta = null;

            using (_scopeConnection.EnterLock())
            {
                string strQuery = _crudOpOnlineMeta.SelectStatement + @"
                        WHERE
                        PageID = @PageID
                        ORDER BY MetaID";

                listMeta = _crudOpOnlineMeta.FetchWhere(_scopeConnection, strQuery, new { linkUrl.PageID })
                    .Select(meta => OnlineMapper.ToDTO(linkUrl, meta)).ToList();
            }

            return listMeta;
        }

        /// <summary>
        /// Runs one FetchUpdate per entry, keyed by page ID and MetaID. Stored entries whose MetaID
        /// is not in enumMeta are left as they are; ClearMeta removes them.
        /// </summary>
        public void AddMeta(ILinkID linkUrl, IEnumerable<OnlineMeta> enumMeta)
        {
            using (_scopeConnection.EnterUpdate())
            {
                foreach (OnlineMeta metaEntry in enumMeta)
                {
                    _crudOpOnlineMeta.FetchUpdate(_scopeConnection, new { linkUrl.PageID, metaEntry.MetaID },
                        ()    => OnlineMapper.CreateMeta(linkUrl.PageID, metaEntry.MetaID),
                        dto   => OnlineMapper.UpdateEntity(metaEntry, dto)
                    );
                }
            }
        }

        /// <summary>
        /// Deletes all meta entries of the given pages, one DELETE per partition of links.
        /// </summary>
        public void ClearMeta(IEnumerable<ILinkID> enumLinks)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                string strQuery = @"DELETE FROM OnlineMeta WHERE PageID IN @pageIDList";

                foreach (var enumPartition in enumLinks.Partition(950))
                {
                    DTOMacro.Execute(scopeInstance, strQuery, new { pageIDList = enumPartition.Select(p => p.PageID) });
                }
            }
        }

        #endregion

        #region ILINKSTORAGE - CONTENT

        /// <summary>
        /// Looks up the content row by page ID only and maps it, null included, through
        /// OnlineMapper.ToDTO.
        /// </summary>
        public OnlineContent FetchContent(ILinkID linkUrl)
        {
            using (_scopeConnection.EnterLock())
            {
                OnlineContentEntity dto = _crudOpOnlineContent.FetchSingle(_scopeConnection, new { linkUrl.PageID }) as OnlineContentEntity;

                return OnlineMapper.ToDTO(linkUrl, dto);
            }
        }

        /// <summary>
        /// When HaveContent is false the row is deleted instead of being saved empty, so a page has
        /// either a content row or none.
        /// </summary>
        public void UpdateContent(OnlineContent pageContent)
        {
            using (_scopeConnection.EnterUpdate())
            {
                if (!pageContent.HaveContent)
                {
                    _crudOpOnlineContent.DeleteWhere(_scopeConnection, new
                    {
                        pageContent.PageID
                    });
                }
                else
                {
                    _crudOpOnlineContent.FetchUpdate(_scopeConnection, new
                        {
                            pageContent.PageID
                        },
                        ()    => OnlineMapper.CreateContent(pageContent.PageID),
                        dto   => OnlineMapper.UpdateEntity(pageContent, dto)
                    );
                }
            }
        }

        /// <summary>
        /// A null or empty string deletes the row; whitespace-only text is not empty, so it is
        /// stored as ContentHTML.
        /// </summary>
        public void UpdateContent(ILinkID linkUrl, string strContent)
        {
            using (_scopeConnection.EnterUpdate())
            {
                if (string.IsNullOrEmpty(strContent))
                {
                    _crudOpOnlineContent.DeleteWhere(_scopeConnection, new
                    {
                        linkUrl.PageID
                    });
                }
                else
                {
                    _crudOpOnlineContent.FetchUpdate(_scopeConnection, new
                        {
                            linkUrl.PageID
                        },
                        ()    => OnlineMapper.CreateContent(linkUrl.PageID),
                        dto   => dto.ContentHTML  = strContent
                    );
                }
            }
        }

        #endregion

        #region PRIVATE

        /// <summary>
        /// Builds SELECT, then the given column list, then the FROM and WHERE text, each on its own
        /// line. The columns may refer to Page, Site, SiteOnline or PageOnline.
        /// </summary>
        private string MakeFetchQuery(string strItems)
        {
            StringBuilder strBuild = new StringBuilder();
            strBuild.AppendLine(@"SELECT");
            strBuild.AppendLine(strItems);
            strBuild.AppendLine(GetScopeSourceQuery());
            return strBuild.ToString();
        }

        private string GetScopeSourceQuery()
        {
            StringBuilder strBuild = new StringBuilder();
            strBuild.AppendLine(@"FROM Page
		                            JOIN Site ON (Site.ID = Page.SiteID)
                                    LEFT JOIN SiteOnline ON (SiteOnline.SiteID = Site.ID)
		                            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
                                WHERE
                                    Page.ID = @PageID AND Site.ID = @SiteID");
            return strBuild.ToString();
        }

        private void AddWHEREParams(dynamic dynParams, ILinkID linkUrl)
        {
            dynParams.PageID    = linkUrl.PageID;
            dynParams.SiteID    = linkUrl.SiteID;
        }

        #endregion
    }
}
