using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// What the sync storages of the tables keyed by a Guid ID with a DateDeleted column (Tag,
    /// Folder) share: completing a push and applying the server's deletes
    /// </summary>
    public abstract class GuidSyncStorageBase : SyncStorageBase
    {
        #region Constructor

        protected GuidSyncStorageBase(IScopeConnection scopeConnection, string strTableName)
            : base(scopeConnection, strTableName)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<Guid> enumIDs)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"UPDATE {TableName} SET ClientVersion = 0 WHERE ID IN @ids", new { ids = enumIDs.ToList() });
            }
        }

        /// <summary>
        /// Deletes the rows the server deleted, unless they have a change waiting for push
        /// </summary>
        public void SyncPullDelete(IEnumerable<Guid> enumIDs)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance,
                    $"UPDATE {TableName} SET DateDeleted = @dateChange, DateModified = @dateChange WHERE ID IN @ids AND DateDeleted IS NULL AND ClientVersion = 0",
                    new { dateChange = DateTime.Now, ids = enumIDs.ToList() });
            }
        }

        #endregion
    }
}
