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
    /// Sync of the Folder table. Pulled rows never overwrite a row with a change waiting for push
    /// </summary>
    public class FolderSyncStorage : GuidSyncStorageBase, IFolderStorage
    {
        internal FolderSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, FolderTable.TableName)
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted
        /// </summary>
        public IEnumerable<FolderSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<FolderSync>(scopeInstance,
                    "SELECT ID, ParentID, Name, Depth, (DateDeleted IS NOT NULL) AS Deleted, ServerVersion FROM Folder " +
                    "WHERE ClientVersion > 0 ORDER BY Depth, DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<FolderSync> enumFolders)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (FolderSync folder in enumFolders)
                {
                    DateTime dateChange = DateTime.Now;
                    int? intClientVersion = FetchClientVersion(scopeInstance, "ID = @ID", new { folder.ID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        folder.ID, folder.ParentID, folder.Name, folder.Depth, dateChange,
                        dateDeleted = folder.Deleted ? dateChange : (DateTime?)null,
                        serverVersion = ToDb(folder.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO Folder (ID, ParentID, Name, Depth, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@ID, @ParentID, @Name, @Depth, @dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : "UPDATE Folder SET ParentID = @ParentID, Name = @Name, Depth = @Depth, DateModified = @dateChange, " +
                          "DateDeleted = @dateDeleted, ServerVersion = @serverVersion WHERE ID = @ID", param);
                }
            }
        }
    }
}
