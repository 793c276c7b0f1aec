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
    /// Sync of the FolderPage table (links placed with a folder); a removed placement travels as Deleted.
    /// Pulled rows never overwrite a row with a change waiting for push
    /// </summary>
    public class FolderPageSyncStorage : SyncStorageBase, IFolderPageStorage
    {
        internal FolderPageSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, FolderPageTable.TableName)
        {
        }

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted; a row
        /// deleted here that the server still holds (its ServerVersion kept) waits for push too
        /// </summary>
        public IEnumerable<FolderPageSync> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<FolderPageSync>(scopeInstance,
                    "SELECT FolderID, PageID, (DateDeleted IS NOT NULL) AS Deleted, ServerVersion FROM FolderPage " +
                    "WHERE ClientVersion > 0 OR (DateDeleted IS NOT NULL AND ServerVersion IS NOT NULL) ORDER BY DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<FolderPageSync> enumFolderPages)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (FolderPageSync folderPage in enumFolderPages)
                {
                    DTOMacro.Execute(scopeInstance, "UPDATE FolderPage SET ClientVersion = 0 WHERE FolderID = @FolderID AND PageID = @PageID",
                        new { folderPage.FolderID, folderPage.PageID });
                }
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<FolderPageSync> enumFolderPages)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (FolderPageSync folderPage in enumFolderPages)
                {
                    DateTime dateChange = DateTime.Now;
                    int? intClientVersion = FetchClientVersion(scopeInstance, "FolderID = @FolderID AND PageID = @PageID",
                        new { folderPage.FolderID, folderPage.PageID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        folderPage.FolderID, folderPage.PageID, dateChange,
                        dateDeleted = folderPage.Deleted ? dateChange : (DateTime?)null,
                        serverVersion = folderPage.Deleted ? null : ToDb(folderPage.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? "INSERT INTO FolderPage (FolderID, PageID, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@FolderID, @PageID, @dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : "UPDATE FolderPage SET DateModified = @dateChange, DateDeleted = @dateDeleted, ServerVersion = @serverVersion " +
                          "WHERE FolderID = @FolderID AND PageID = @PageID", param);
                }
            }
        }
    }
}
