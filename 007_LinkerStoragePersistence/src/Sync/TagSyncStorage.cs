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
    /// Sync of the Tag table. Pulled rows never overwrite a row with a change waiting for push
    /// </summary>
    public class TagSyncStorage : GuidSyncStorageBase, ITagStorage
    {
        internal TagSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, TagTable.TableName)
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted
        /// </summary>
        public IEnumerable<TagSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<TagSync>(scopeInstance,
                    "SELECT ID, Name, DisplayColor, (DateDeleted IS NOT NULL) AS Deleted, ServerVersion FROM Tag " +
                    "WHERE ClientVersion > 0 ORDER BY DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<TagSync> enumTags)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (TagSync tag in enumTags)
                {
                    DateTime dateChange = DateTime.Now;
                    int? intClientVersion = FetchClientVersion(scopeInstance, "ID = @ID", new { tag.ID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        tag.ID, tag.Name, tag.DisplayColor, dateChange,
                        dateDeleted = tag.Deleted ? dateChange : (DateTime?)null,
                        serverVersion = ToDb(tag.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO Tag (ID, Name, DisplayColor, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@ID, @Name, @DisplayColor, @dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : "UPDATE Tag SET Name = @Name, DisplayColor = @DisplayColor, DateModified = @dateChange, " +
                          "DateDeleted = @dateDeleted, ServerVersion = @serverVersion WHERE ID = @ID", param);
                }
            }
        }
    }
}
