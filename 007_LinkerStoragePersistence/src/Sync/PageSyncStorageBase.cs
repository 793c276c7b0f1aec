using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// What the sync storages of the tables placing links with a location (FolderPage, TagPage)
    /// share; a removed placement travels as Deleted. Pulled rows never overwrite a row with a
    /// change waiting for push
    /// </summary>
    public abstract class PageSyncStorageBase<T> : SyncStorageBase
    {
        #region Fields

        readonly string _strLocationColumn;

        #endregion

        #region Constructor

        protected PageSyncStorageBase(IScopeConnection scopeConnection, string strTableName, string strLocationColumn)
            : base(scopeConnection, strTableName)
        {
            _strLocationColumn = strLocationColumn;
        }

        #endregion

        #region Abstract

        /// <summary>
        /// The row's location (folder or tag), page, removal and server version
        /// </summary>
        protected abstract (Guid LocationID, long PageID, bool Deleted, ulong? ServerVersion) Fields(T row);

        #endregion

        #region Methods

        /// <summary>
        /// Up to quantity rows with a change waiting for push, deleted ones marked Deleted; a row
        /// deleted here that the server still holds (its ServerVersion kept) waits for push too
        /// </summary>
        public IEnumerable<T> SyncPushFetch(int quantity)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                return DTOMacro.FetchAll<T>(scopeInstance,
                    $"SELECT {_strLocationColumn}, PageID, (DateDeleted IS NOT NULL) AS Deleted, ServerVersion FROM {TableName} " +
                    "WHERE ClientVersion > 0 OR (DateDeleted IS NOT NULL AND ServerVersion IS NOT NULL) ORDER BY DateModified LIMIT @quantity", new { quantity });
            }
        }

        /// <summary>
        /// Marks the pushed rows as in step (ClientVersion 0)
        /// </summary>
        public void SyncPushComplete(IEnumerable<T> enumRows)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (T row in enumRows)
                {
                    var fields = Fields(row);
                    DTOMacro.Execute(scopeInstance, $"UPDATE {TableName} SET ClientVersion = 0 WHERE {_strLocationColumn} = @LocationID AND PageID = @PageID",
                        new { fields.LocationID, fields.PageID });
                }
            }
        }

        /// <summary>
        /// Inserts or updates the rows from the server with its versions, skipping rows with a change waiting for push
        /// </summary>
        public void SyncPullUpdate(IEnumerable<T> enumRows)
        {
            using (IScopeInstance scopeInstance = Connection.EnterUpdate())
            {
                foreach (T row in enumRows)
                {
                    var fields = Fields(row);
                    DateTime dateChange = DateTime.Now;
                    int? intClientVersion = FetchClientVersion(scopeInstance, $"{_strLocationColumn} = @LocationID AND PageID = @PageID",
                        new { fields.LocationID, fields.PageID });
                    if (intClientVersion > 0)
                    {
                        continue;
                    }
                    var param = new
                    {
                        fields.LocationID, fields.PageID, dateChange,
                        dateDeleted = fields.Deleted ? dateChange : (DateTime?)null,
                        serverVersion = fields.Deleted ? null : ToDb(fields.ServerVersion)
                    };
                    DTOMacro.Execute(scopeInstance, (intClientVersion == null)
                        ? $"INSERT INTO {TableName} ({_strLocationColumn}, PageID, DateCreated, DateModified, DateDeleted, ServerVersion, ClientVersion) " +
                          "VALUES (@LocationID, @PageID, @dateChange, @dateChange, @dateDeleted, @serverVersion, 0)"
                        : $"UPDATE {TableName} SET DateModified = @dateChange, DateDeleted = @dateDeleted, ServerVersion = @serverVersion " +
                          $"WHERE {_strLocationColumn} = @LocationID AND PageID = @PageID", param);
                }
            }
        }

        #endregion
    }
}
