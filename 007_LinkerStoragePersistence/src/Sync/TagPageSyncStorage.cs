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
    /// Sync of the TagPage table (links placed with a tag); a removed placement travels as Deleted.
    /// Pulled rows never overwrite a row with a change waiting for push
    /// </summary>
    public class TagPageSyncStorage : SyncStorageBase, ITagPageStorage
    {
        internal TagPageSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, TagPageTable.TableName)
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted; a row
        /// deleted here that the server still holds (its ServerVersion kept) waits for push too
        /// </summary>
        public IEnumerable<TagPageSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<TagPageSync>(scopeInstance,
                    "SELECT TagID, PageID, (DateDeleted IS NOT NULL) AS Deleted, ServerVersion FROM TagPage " +
                    "WHERE ClientVersion > 0 OR (DateDeleted IS NOT NULL AND ServerVersion IS NOT NULL) ORDER BY DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<TagPageSync> enumTagPages)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (TagPageSync tagPage in enumTagPages)
                {
                    DTOMacro.Execute(scopeInstance, "UPDATE TagPage SET ClientVersion = 0 WHERE TagID = @TagID AND PageID = @PageID",
                        new { tagPage.TagID, tagPage.PageID });
                }
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<TagPageSync> enumTagPages)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (TagPageSync tagPage in enumTagPages)
                {
                    DateTime dateChange = DateTime.Now;
                    int? intClientVersion = FetchClientVersion(scopeInstance, "TagID = @TagID AND PageID = @PageID",
                        new { tagPage.TagID, tagPage.PageID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        tagPage.TagID, tagPage.PageID, dateChange,
                        dateDeleted = tagPage.Deleted ? dateChange : (DateTime?)null,
                        serverVersion = tagPage.Deleted ? null : ToDb(tagPage.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO TagPage (TagID, PageID, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@TagID, @PageID, @dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : "UPDATE TagPage SET DateModified = @dateChange, DateDeleted = @dateDeleted, ServerVersion = @serverVersion " +
                          "WHERE TagID = @TagID AND PageID = @PageID", param);
                }
            }
        }
    }
}
