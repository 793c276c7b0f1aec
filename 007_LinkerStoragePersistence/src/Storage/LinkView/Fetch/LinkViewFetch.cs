/*
 * Builds SQL for link pages and runs it, turning the rows into link records. Each page query goes
 * through MakeFetchQuery, which joins Page to its site, online status, note, content, tags and
 * optionally folders, applies the subclass and list-filter conditions, and always leaves out
 * deleted pages. FetchAll folds the several rows a page can produce (one per tag, and per folder)
 * into one LinkView and reports their modification dates to the DeltaMonitor. Given a
 * last-modified time, it only returns pages with a changed joined row. FetchDeleted and
 * FetchLastDelete read deleted pages straight from the Page table. The _includeFolders flag must
 * hold one value while a fetch builds its columns, joins, delta filter and GetModified list.
 */
namespace Linker.Storage.Persistence.Storage.LinkView.Fetch
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Text;

    using Linker.Storage.Contract.Constant;
    using Linker.Storage.Contract.Interface.Common;
    using Linker.Storage.Contract.Interface.Storage.ListView;
    using Linker.Storage.Contract.Model;
    using Linker.Storage.Contract.Model.Composite;
    using Linker.Storage.Contract.Model.Parameter;
    using Linker.Storage.Contract.Structure;
    using Linker.Storage.Persistence.Mapper;
    using Linker.Storage.Persistence.Model.Lifetime;
    using Linker.Storage.Persistence.Model.View;

    using WelmeLio.Core.Data.Model.Common;
    using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
    using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
    using WelmeLio.Core.Data.Persistance.CRM.Interface;
    using WelmeLio.Core.Data.Persistance.CRM.Macro;

    /// <summary>
    /// Subclasses narrow the queries by overriding the JOIN and WHERE hooks and decide folder
    /// loading through the protected IncludeFolders setter.
    /// </summary>
    public abstract class LinkViewFetch : ILinkViewFetch, IListDeltaStorage<long, LinkView>
    {
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// May be null, in which case AddScopeWHEREExpression adds no filter conditions at all.
        /// </summary>
        private readonly ListFilterQP _listFilter;

        /// <summary>
        /// False unless a subclass sets it; when true, the Folder tables are joined, folder columns
        /// selected, and folder dates take part in the delta filter and in GetModified.
        /// </summary>
        private bool _includeFolders;

        internal LinkViewFetch(IScopeConnection scopeConnection, ListFilterQP listFilter)
        {
            _scopeConnection = scopeConnection;
            _listFilter = listFilter;
        }

        protected IScopeConnection Connection => _scopeConnection;

        public bool IncludeFolders
        {
            get => _includeFolders;

            // Read while each query is built, so changing it between fetches changes the SQL of
            // later fetches only.
            protected set => _includeFolders = value;
        }

        /// <summary>
        /// An iterator, so the scope is entered only when enumeration starts and is released when
        /// enumeration finishes or the enumerator is disposed.
        /// </summary>
        public IEnumerable<LinkURL> FetchAllURLs()
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // Passed into MakeFetchQuery so the WHERE hook can add the parameters its
                // conditions refer to, such as searchExp.
                dynamic dynParams = new ExpandoObject();

                string selectQuery = MakeFetchQuery(
                    @"
                    Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath",
                    null,
                    dynParams);

                foreach (LinkURLView linkView in DTOMacro.FetchAll<LinkURLView>(scopeInstance, selectQuery, dynParams))
                {
                    yield return new LinkURL(linkView);
                }
            }
        }

        /// <summary>
        /// ORDER BY and LIMIT are appended after the WHERE clause MakeFetchQuery ends with; for
        /// example linkCount 10 yields at most 10 pages sorted by page name, then site path, then
        /// page path.
        /// </summary>
        public IEnumerable<LinkURL> FetchTopURLs(int linkCount)
        {
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                dynamic dynParams = new ExpandoObject();

                string selectQuery = MakeFetchQuery(
                    @"
                    Site.ID			            as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath",
                    null,
                    dynParams);

                selectQuery += @"
                    ORDER BY Page.Name, Site.Path, Page.Path
                    LIMIT @linkCount";

                // Set after the query text is built, which is fine because the parameters are only
                // read when the query runs on the next line.
                dynParams.linkCount = linkCount;

                foreach (LinkURLView linkView in DTOMacro.FetchAll<LinkURLView>(scopeInstance, selectQuery, dynParams))
                {
                    yield return new LinkURL(linkView);
                }
            }
        }

        /// <summary>
        /// SELECT DISTINCT on Page.ID returns each page once even though the tag joins repeat a
        /// page on several rows.
        /// </summary>
        public IEnumerable<long> FetchAllIDs()
        {
            dynamic dynParams = new ExpandoObject();

            string selectQuery = MakeFetchQuery("Page.ID", null, dynParams);

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (long linkView in DTOMacro.FetchAll<long>(scopeInstance, selectQuery, dynParams))
                {
                    yield return linkView;
                }
            }
        }

        /// <summary>
        /// Not an iterator: the whole result is read and merged before returning, keyed by PageID
        /// so the repeated rows of one page end up in one record.
        /// </summary>
        public IEnumerable<LinkView> FetchAll(DeltaMonitor deltaMonitor)
        {
            var storage = new Dictionary<long, LinkView>();

            List<string> listFilterItems = null;

            dynamic dynParams = new ExpandoObject();

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                // The changed-row test goes in an inner Page.ID subquery, so the outer query still
                // returns every tag and folder row of a changed page and its lists are rebuilt in
                // full rather than from the changed rows alone.
                if (deltaMonitor.LastModified.HasValue)
                {
                    dynamic dynDeltaParams = new ExpandoObject();

                    List<string> listDeltaFilterItems = new List<string> { MakeDeltaFilterQuery() };

                    dynDeltaParams.dateModified = deltaMonitor.LastModified;

                    string selectDeltaQuery = MakeFetchQuery("Page.ID", listDeltaFilterItems, dynDeltaParams);

                    listFilterItems = new List<string> { $"Page.ID IN ({selectDeltaQuery})" };

                    // The inner query text is embedded in the outer one, so @dateModified has to
                    // be set on the outer parameters; the scope parameters are set there again by
                    // the outer MakeFetchQuery call.
                    dynParams.dateModified = deltaMonitor.LastModified;
                }

                string selectQueryStr = MakeFetchQuery(BaseFetchDetailQuery(), listFilterItems, dynParams);

                // Used with BinarySearch below to keep each record's Tags and Folders sorted by
                // name without duplicates.
                var tagComparer = new Tag.NameComparer();

                LinkViewFolder.NameComparer folderComparer = null;

                if (_includeFolders)
                {
                    folderComparer = new LinkViewFolder.NameComparer();
                }

                foreach (LinkViewView viewRecord in DTOMacro.FetchAll<LinkViewView>(scopeInstance, selectQueryStr, dynParams))
                {
                    // Only the first row of a page creates its record, and only that row's dates
                    // are passed to CheckModified; later rows of the page just add tags and
                    // folders.
                    if (!storage.TryGetValue(viewRecord.PageID, out LinkView linkRecord))
                    {
                        linkRecord = LinkViewMapper.ToDTO(viewRecord);

                        storage.Add(viewRecord.PageID, linkRecord);

                        deltaMonitor.CheckModified(GetModified(viewRecord));
                    }

                    // TagID is null when the page has no live TagPage row, because that join is a
                    // LEFT JOIN.
                    if (viewRecord.TagID.HasValue)
                    {
                        Tag tag = LinkViewMapper.ToTag(viewRecord);

                        if (tag is not null)
                        {
                            // check to see if it is already there...
                            int tagIndex = linkRecord.Tags.BinarySearch(tag, tagComparer);

                            // BinarySearch returns the complement of the insertion point when not
                            // found: with tags [A, C], searching B returns -2, ~(-2) is 1, and
                            // inserting there gives [A, B, C]. A tag repeats once per folder row,
                            // which this skips.
                            if (tagIndex < 0)
                            {
                                // if not, add it
                                linkRecord.Tags.Insert(~tagIndex, tag);
                            }
                        }
                    }

                    if (_includeFolders)
                    {
                        // Rows with no folder data give null here and are skipped.
                        LinkViewFolder folder = LinkViewMapper.ToViewFolder(viewRecord);

                        if (folder is not null)
                        {
                            int folderIndex = linkRecord.Folders.BinarySearch(folder, folderComparer);

                            if (folderIndex < 0)
                            {
                                linkRecord.Folders.Insert(~folderIndex, folder);
                            }
                        }
                    }
                }
            }

            // Dictionary order is not guaranteed to follow the SQL row order.
            return storage.Values;
        }

        /// <summary>
        /// Looks at every deleted page, ignoring the list filter and the subclass scope; returns
        /// null when no page has been deleted.
        /// </summary>
        public virtual DateTime? FetchLastDelete()
        {
            DateTime? lastDeleted = null;

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                var sbQuery = new StringBuilder();

                sbQuery.Append("SELECT MAX(DateDeleted) FROM Page WHERE DateDeleted IS NOT NULL");

                lastDeleted = DTOMacro.FetchSingle<DateTime?>(scopeInstance, sbQuery.ToString());
            }

            return lastDeleted;
        }

        /// <summary>
        /// Lazy: CheckDeleted runs for each row just before its ID is yielded, so the monitor is
        /// only updated as far as the caller enumerates.
        /// </summary>
        public virtual IEnumerable<long> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            dynamic dynParams = new ExpandoObject();

            var sbQuery = new StringBuilder();

            sbQuery.Append("SELECT ID, DateCreated, DateModified, DateDeleted FROM Page WHERE DateDeleted IS NOT NULL");

            // The comparison is strictly greater, so a page deleted at exactly LastDeleted is not
            // returned again; without a LastDeleted value every deleted page is read.
            if (deltaMonitor.LastDeleted.HasValue)
            {
                sbQuery.AppendLine(" AND DateDeleted > @dateDeleted");

                dynParams.dateDeleted = deltaMonitor.LastDeleted;
            }

            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (DeletedItemView<long> deletedItem in DTOMacro.FetchAll<DeletedItemView<long>>(scopeInstance, sbQuery.ToString(), dynParams))
                {
                    deltaMonitor.CheckDeleted(deletedItem);

                    yield return deletedItem.ID;
                }
            }
        }

        /// <summary>
        /// Hook for subclass joins, appended after the base joins so they can refer to Page and
        /// Site; the base adds none, and this class always passes false for bNoTags.
        /// </summary>
        protected virtual void AddScopeJOINExpression(List<string> sqlLines, bool bNoTags)
        {
            // nada
        }

        /// <summary>
        /// Each string added here becomes one condition that MakeFetchQuery wraps as AND (...), so
        /// a condition may contain OR safely.
        /// </summary>
        protected virtual void AddScopeWHEREExpression(List<string> sqlLines, dynamic dynParams, bool bNoTags)
        {
            if (_listFilter is not null)
            {
                if (!String.IsNullOrEmpty(_listFilter.Search))
                {
                    // A page matches if the search text hits its site path, path, name,
                    // description, or the text of any of its notes.
                    string searchExp = @"((Site.Path LIKE @searchExp OR Page.Path LIKE @searchExp OR Page.Name LIKE @searchExp OR Page.Description LIKE @searchExp)OR(Page.ID IN (SELECT PageID FROM PageNote WHERE PageNote.Note LIKE @searchExp)))";

                    sqlLines.Add(searchExp);

                    // The raw search text is passed through the connection dialect before being
                    // bound as the LIKE parameter.
                    dynParams.searchExp = _scopeConnection.Factory.Dialect.FormatOpenQueryString(_listFilter.Search, true);
                }

                if (_listFilter.OnlineState.HasValue)
                {
                    sqlLines.Add("PageOnline.OnlineStatus = @onlineState");

                    dynParams.onlineState = _listFilter.OnlineState;
                }

                // Only filters when the range is narrower than 0 to 5; the page rating falls back
                // to the site rating, so RatingMin 3 and RatingMax 5 keep a page rated null on a
                // site rated 4.
                if (_listFilter.RatingMin > 0 || _listFilter.RatingMax < 5)
                {
                    sqlLines.Add("(CASE WHEN Page.Rating IS NULL THEN Site.Rating ELSE Page.Rating END) BETWEEN @ratingMin AND @ratingMax");

                    dynParams.ratingMin = _listFilter.RatingMin;
                    dynParams.ratingMax = _listFilter.RatingMax;
                }

                if (!bNoTags)
                {
                    // Pages match if they carry any one of the listed tags, not all of them.
                    if (_listFilter.InlcudeTags is not null && _listFilter.InlcudeTags.Length > 0)
                    {
                        sqlLines.Add("Page.ID IN (SELECT PageID FROM TagPage WHERE TagID IN @includeTags)");

                        dynParams.includeTags = _listFilter.InlcudeTags;
                    }

                    // Pages carrying any listed tag are dropped, even if they also carry an
                    // included tag.
                    if (_listFilter.ExcludeTags is not null && _listFilter.ExcludeTags.Length > 0)
                    {
                        sqlLines.Add("Page.ID NOT IN (SELECT PageID FROM TagPage WHERE TagID IN @excludeTags)");

                        dynParams.excludeTags = _listFilter.ExcludeTags;
                    }
                }
            }
        }

        /// <summary>
        /// Builds SELECT DISTINCT, the given columns, FROM with the base joins, the subclass joins,
        /// then WHERE.
        /// </summary>
        private string MakeFetchQuery(string strItems, List<string> listFilterItems, dynamic dynParams)
        {
            StringBuilder sbQuery = new StringBuilder();

            List<string> listLines = new List<string>();

            sbQuery.AppendLine("SELECT DISTINCT");
            sbQuery.AppendLine(strItems);
            sbQuery.AppendLine("FROM");
            AddBaseJOINExpression(sbQuery);

            listLines.Clear();
            AddScopeJOINExpression(listLines, false);

            if (listLines.Count > 0)
            {
                for (int idx = 0; idx < listLines.Count; ++idx)
                {
                    sbQuery.AppendLine(listLines[idx]);
                }
            }

            listLines.Clear();

            AddScopeWHEREExpression(listLines, dynParams, false);

            // Caller-supplied conditions, such as the delta subquery, come after the scope
            // conditions and are ANDed with them.
            if (listFilterItems?.Count > 0)
            {
                listLines.AddRange(listFilterItems);
            }

            // The fixed first condition lets every further condition be prefixed with AND;
            // parentheses keep an OR list inside one condition, so "(a) OR (b)" becomes "AND ((a)
            // OR (b))".
            sbQuery.AppendLine("WHERE");
            sbQuery.AppendLine("Page.DateDeleted IS NULL");

            if (listLines.Count > 0)
            {
                for (int idx = 0; idx < listLines.Count; ++idx)
                {
                    sbQuery.AppendLine(" AND ");
                    sbQuery.Append("(");
                    sbQuery.Append(listLines[idx]);
                    sbQuery.AppendLine(")");
                }
            }

            return sbQuery.ToString();
        }

        private string MakeDeltaFilterQuery()
        {
            var sbQuery = new StringBuilder();

            sbQuery.AppendLine(@"(Site.DateModified > @dateModified) OR
                    (Page.DateModified > @dateModified) OR
                    (SiteOnline.DateModified > @dateModified) OR
                    (PageOnline.DateModified > @dateModified) OR
                    (PageNote.DateModified > @dateModified) OR
                    (OnlineContent.DateModified > @dateModified) OR
                    (Tag.DateModified > @dateModified)");

            // The Folder term is only added when Folder is joined, since otherwise the table would
            // be unknown in the query.
            if (_includeFolders)
            {
                sbQuery.Append(" OR");

                sbQuery.AppendLine("(Folder.DateModified > @dateModified)");
            }

            return sbQuery.ToString();
        }

        /// <summary>
        /// Column list for FetchAll; aliases such as PageID, TagID and the various Modified columns
        /// are the names read back from LinkViewView in this class.
        /// </summary>
        private string BaseFetchDetailQuery()
        {
            var sbItems = new StringBuilder();

            sbItems.AppendLine(
                @"Site.ID			        as SiteID,
                    Site.Path			        as SitePath,
                    Page.ID			            as PageID,
                    Page.Path			        as PagePath,
                    Page.Name			        as Name,
                    Page.Description		    as Description,
                    CASE WHEN PageNote.PageID IS NULL THEN 0 ELSE 1 END as HasNote,
                    CASE WHEN OnlineContent.PageID IS NULL THEN 0 ELSE 1 END as HasContent,
                    CASE WHEN Page.Rating IS NULL THEN Site.Rating ELSE Page.Rating END as Rating,
                    Page.DateExpires	        as Expires,
                    Page.DateLastClick	        as LastClick,
                    Page.DateCreated	        as Created,
                    Page.DateModified	        as Modified,
                    SiteOnline.IconStatus	    as IconStatus,
                    SiteOnline.IconPath		    as IconPath,
                    PageOnline.OnlineStatus	    as PageStatus,
                    PageOnline.DateLastCheck	as LastCheck,
                    --
                    Tag.ID                      as TagID,
                    Tag.Name                    as TagName,
                    Tag.DisplayColor            as TagColor,
                    --
                    Page.DateModified	        as PageModified,
                    Site.DateModified	        as SiteModified,
                    PageOnline.DateModified     as PageOnlineModified,
                    SiteOnline.DateModified     as SiteOnlineModified,
                    PageNote.DateModified	    as PageNoteModified,
                    OnlineContent.DateModified  as OnlineContentModified,
                    Tag.DateModified            as TagModified");

            if (_includeFolders)
            {
                // The base list ends without a trailing comma, so one is added before the folder
                // columns.
                sbItems.Append(",");

                sbItems.AppendLine(
                    @"FolderPage.FolderID          as FolderID,
                    Folder.ParentID                as FolderParentID,
                    Folder.Name                    as FolderName,
                    --
                    Folder.DateModified            as FolderModified");
            }

            return sbItems.ToString();
        }

        /// <summary>
        /// Site is an inner join, so a page without a matching site is dropped; the LEFT JOINs keep
        /// pages lacking the other rows, and soft-deleted tag and folder links are ignored.
        /// </summary>
        private void AddBaseJOINExpression(StringBuilder sbQuery)
        {
            sbQuery.AppendLine(
                @"Page
		            JOIN Site ON (Site.ID = Page.SiteID)
                    LEFT JOIN SiteOnline ON (SiteOnline.SiteID = Site.ID)
		            LEFT JOIN PageOnline ON (PageOnline.PageID = Page.ID AND PageOnline.SiteID = Page.SiteID)
                    LEFT JOIN PageNote ON (PageNote.PageID = Page.ID)
		            LEFT JOIN OnlineContent ON (OnlineContent.PageID = Page.ID)
                    LEFT JOIN TagPage ON (TagPage.PageID = Page.ID AND TagPage.DateDeleted IS NULL)
                    LEFT JOIN Tag ON (Tag.ID = TagPage.TagID)");

            // Each folder multiplies the rows of a page, so a page with 2 tags and 3 folders
            // yields 6 rows.
            if (_includeFolders)
            {
                sbQuery.AppendLine(
                    @"LEFT JOIN FolderPage ON (FolderPage.PageID = Page.ID AND FolderPage.DateDeleted IS NULL)
                      LEFT JOIN Folder ON (Folder.ID = FolderPage.FolderID)");
            }
        }

        /// <summary>
        /// Lazily yields the page's dates from every joined table in a fixed order, nulls included,
        /// plus the folder date only when folders are joined.
        /// </summary>
        private IEnumerable<DateTime?> GetModified(LinkViewView linkView)
        {
            yield return linkView.SiteModified;
            yield return linkView.PageModified;
            yield return linkView.SiteOnlineModified;
            yield return linkView.PageOnlineModified;
            yield return linkView.PageNoteModified;
            yield return linkView.OnlineContentModified;
            yield return linkView.TagModified;

            if (_includeFolders)
            {
                yield return linkView.FolderModified;
            }
        }
    }
}
