using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// Sync of the PageNote table, keyed by page ID; a NULL note is a deleted note. Pulled rows never
    /// overwrite a row with a change waiting for push
    /// </summary>
    public class LinkNoteSyncStorage : SyncStorageBase, ILinkNoteStorage
    {
        internal LinkNoteSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, PageNoteTable.TableName, "Note IS NOT NULL")
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted
        /// </summary>
        public IEnumerable<LinkNoteSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<LinkNoteSync>(scopeInstance,
                    "SELECT PageID AS ID, Note, (Note IS NULL) AS Deleted, ServerVersion FROM PageNote " +
                    "WHERE ClientVersion > 0 ORDER BY DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<long> enumLinkNoteIDs)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, "UPDATE PageNote SET ClientVersion = 0 WHERE PageID IN @ids", new { ids = enumLinkNoteIDs.ToList() });
            }
        }

        /// <summary>
        /// Deletes the rows the server deleted, unless they have a change waiting for push
        /// </summary>
        public void SyncPullDelete(IEnumerable<long> enumLinkNoteIDs)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance,
                    "UPDATE PageNote SET Note = NULL, DateModified = @dateChange WHERE PageID IN @ids AND Note IS NOT NULL AND ClientVersion = 0",
                    new { dateChange = DateTime.Now, ids = enumLinkNoteIDs.ToList() });
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<LinkNoteSync> enumLinkNotes)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (LinkNoteSync linkNote in enumLinkNotes)
                {
                    int? intClientVersion = FetchClientVersion(scopeInstance, "PageID = @ID", new { linkNote.ID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        linkNote.ID, dateChange = DateTime.Now,
                        note = (linkNote.Deleted || string.IsNullOrEmpty(linkNote.Note)) ? null : linkNote.Note,
                        serverVersion = ToDb(linkNote.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO PageNote (PageID, Note, DateCreated, DateModified, ServerVersion, ClientVersion) " +
                          "VALUES (@ID, @note, @dateChange, @dateChange, @serverVersion, 0)"
                        : "UPDATE PageNote SET Note = @note, DateModified = @dateChange, ServerVersion = @serverVersion WHERE PageID = @ID", param);
                }
            }
        }
    }
}
