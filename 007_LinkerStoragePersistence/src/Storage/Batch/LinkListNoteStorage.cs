/*
 * Reads and clears the notes of many links, each call inside one update scope. Link lists are
 * split by Partition into parts of 950 page IDs, so each IN list stays under the parameter limit.
 * FetchItem goes through FetchItems with a single link. DeleteItems clears notes part by part,
 * then hands every given link to PageStorageOperations.UpdateLinkPagesModified.
 */
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Batch;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Persistence.Helper;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.View;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Storage.Batch
{
    /// <summary>
    /// Notes of many links at once. A note is deleted by setting it to NULL, so sync sees the change
    /// </summary>
    public class LinkListNoteStorage : ILinkListNoteStorage
    {
        #region Members

        readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Joins each page to its site and its note; rows whose note is NULL are left out, so a
        /// cleared note reads as no note.
        /// </summary>
        const string FETCH_QUERY =
            @"SELECT Site.ID AS SiteID, Site.Path AS SitePath, Page.ID AS PageID, Page.Path AS PagePath,
                     Page.Name AS Name, PageNote.Note AS Note, PageNote.DateModified AS DateModified
              FROM Page
                  JOIN Site ON (Site.ID = Page.SiteID)
                  JOIN PageNote ON (PageNote.PageID = Page.ID)
              WHERE PageNote.Note IS NOT NULL AND Page.ID IN @pageIDList";

        #endregion

        #region Constructor

        internal LinkListNoteStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        #endregion

        #region ILinkListNoteStorage Members

        /// <summary>
        /// The note of the link, or null when it has none
        /// </summary>
        public LinkNote FetchItem(ILinkIDEquate linkUrl)
        {
            // FirstOrDefault gives null when the query returns no row for the page.
            return FetchItems(new[] { linkUrl }).FirstOrDefault();
        }

        /// <summary>
        /// The notes of those links that have one
        /// </summary>
        public IEnumerable<LinkNote> FetchItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            var listNotes = new List<LinkNote>();
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                // With 2000 links the parts hold 950, 950 and 100 IDs, so three queries run and
                // their notes are appended in part order.
                foreach (IEnumerable<ILinkIDEquate> enumPart in enumLinks.Partition(950))
                {
                    foreach (LinkNoteView noteView in DTOMacro.FetchAll<LinkNoteView>(scopeInstance, FETCH_QUERY,
                                 new { pageIDList = enumPart.Select(p => p.PageID) }))
                    {
                        listNotes.Add(LinkViewMapper.ToDTO(noteView));
                    }
                }
            }
            return listNotes;
        }

        /// <summary>
        /// Deletes the notes of the links and marks the pages modified
        /// </summary>
        public void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks)
        {
            // Materialized because the links are walked twice: once for the updates and again for
            // UpdateLinkPagesModified.
            var listLinks = enumLinks.ToList();
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                foreach (IEnumerable<ILinkIDEquate> enumPart in listLinks.Partition(950))
                {
                    // The Note IS NOT NULL filter leaves already-cleared notes untouched, so
                    // deleting them again does not move their DateModified or ClientVersion.
                    DTOMacro.Execute(scopeInstance,
                        "UPDATE PageNote SET Note = NULL, DateModified = @LastModified, ClientVersion = ClientVersion + 1 " +
                        "WHERE PageID IN @pageIDList AND Note IS NOT NULL",
                        new { LastModified = System.DateTime.Now, pageIDList = enumPart.Select(p => p.PageID) });
                }
                // Gets every given link, not only those whose note actually changed.
                PageStorageOperations.UpdateLinkPagesModified(scopeInstance, listLinks);
            }
        }

        #endregion
    }
}
