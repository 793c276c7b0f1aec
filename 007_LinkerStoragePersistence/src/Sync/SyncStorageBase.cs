using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Model.Sync.Version;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// What the sync storages of one table share: the version summary of the rows the server knows,
    /// and marking rows outside the server's version window for a new push. A row waits for a push
    /// while its ClientVersion is above 0
    /// </summary>
    public abstract class SyncStorageBase
    {
        #region Members

        readonly IScopeConnection _scopeConnection;
        readonly string _strTableName;
        readonly string _strLiveWhere;

        #endregion

        #region Constructor

        protected SyncStorageBase(IScopeConnection scopeConnection, string strTableName, string strLiveWhere = "DateDeleted IS NULL")
        {
            _scopeConnection = scopeConnection;
            _strTableName = strTableName;
            _strLiveWhere = strLiveWhere;
        }

        #endregion

        #region Properties

        protected IScopeConnection Connection => _scopeConnection;

        protected string TableName => _strTableName;

        #endregion

        #region Methods

        /// <summary>
        /// Min, max, count and check (the wrapping sum) of the server versions of the table's live
        /// rows, as the server counts them
        /// </summary>
        public VersionSync SyncMaxServerVersion()
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                return MakeVersion(DTOMacro.FetchAll<long>(scopeInstance,
                    $"SELECT ServerVersion FROM {_strTableName} WHERE ServerVersion IS NOT NULL AND {_strLiveWhere}").Select(o => unchecked((ulong)o)));
            }
        }

        /// <summary>
        /// Rows whose server version lies outside the window are queued for a new push
        /// </summary>
        public void MarkOutsideServerVersion(ulong minVersion, ulong maxVersion)
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance,
                    $"UPDATE {_strTableName} SET ClientVersion = ClientVersion + 1 " +
                    "WHERE ServerVersion IS NOT NULL AND (ServerVersion < @minVersion OR ServerVersion > @maxVersion)",
                    new { minVersion = unchecked((long)minVersion), maxVersion = unchecked((long)maxVersion) });
            }
        }

        /// <summary>
        /// Min, max, count and wrapping sum of the versions, as the server counts them
        /// </summary>
        internal static VersionSync MakeVersion(IEnumerable<ulong> enumVersions)
        {
            VersionSync versionSync = new VersionSync();
            foreach (ulong ulngVersion in enumVersions)
            {
                if (ulngVersion < versionSync.MinServerVersion.GetValueOrDefault(ulong.MaxValue))
                {
                    versionSync.MinServerVersion = ulngVersion;
                }
                versionSync.CheckServerVersion = unchecked(versionSync.CheckServerVersion.GetValueOrDefault() + ulngVersion);
                versionSync.CountServerVersion++;
                if (ulngVersion > versionSync.MaxServerVersion.GetValueOrDefault(0))
                {
                    versionSync.MaxServerVersion = ulngVersion;
                }
            }
            return versionSync;
        }

        /// <summary>
        /// The local ClientVersion of the row, or null when there is no row
        /// </summary>
        protected int? FetchClientVersion(IScopeInstance scopeInstance, string strWhere, object param)
        {
            return DTOMacro.FetchSingle<int?>(scopeInstance, $"SELECT ClientVersion FROM {_strTableName} WHERE {strWhere}", param);
        }

        protected static long? ToDb(ulong? ulngVersion)
        {
            return ulngVersion.HasValue ? unchecked((long)ulngVersion.Value) : (long?)null;
        }

        #endregion
    }
}
