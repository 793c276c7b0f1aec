/*
 * Summarises the live placements of every live tag and folder that has at least one. Two join
 * queries return flat placement rows in one scope, and Summarise groups them by location. Each
 * group yields its page ID range and count, and its server versions are folded by
 * SyncStorageBase.MakeVersion. Placements without a server version count toward the page figures
 * but not toward the version figures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync.Version;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// Per live tag and folder: the range and count of the page IDs placed there and the version
    /// summary of those placements
    /// </summary>
    public class SummarySyncStorage : ISummaryStorage
    {
        #region Row shape

        class PlacementRow
        {
            public Guid LocationID { get; set; }
            public string Name { get; set; }
            public long PageID { get; set; }
            /// <summary>
            /// Stored as a signed value; it is NULL for placements the server has not yet
            /// versioned.
            /// </summary>
            public long? ServerVersion { get; set; }
        }

        #endregion

        /// <summary>
        /// Holds no table name, since this class does not derive from SyncStorageBase.
        /// </summary>
        readonly IScopeConnection _scopeConnection;

        internal SummarySyncStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        /// <summary>
        /// The per-tag and per-folder summaries of placed pages
        /// </summary>
        public SummarySync GetVersionSummary()
        {
            using (IScopeInstance scopeInstance = _scopeConnection.EnterUpdate())
            {
                return new SummarySync()
                {
                    Tags = Summarise(DTOMacro.FetchAll<PlacementRow>(scopeInstance,
                        "SELECT Tag.ID AS LocationID, Tag.Name AS Name, TagPage.PageID AS PageID, TagPage.ServerVersion AS ServerVersion " +
                        "FROM Tag JOIN TagPage ON (TagPage.TagID = Tag.ID AND TagPage.DateDeleted IS NULL) WHERE Tag.DateDeleted IS NULL")),
                    Folders = Summarise(DTOMacro.FetchAll<PlacementRow>(scopeInstance,
                        "SELECT Folder.ID AS LocationID, Folder.Name AS Name, FolderPage.PageID AS PageID, FolderPage.ServerVersion AS ServerVersion " +
                        "FROM Folder JOIN FolderPage ON (FolderPage.FolderID = Folder.ID AND FolderPage.DateDeleted IS NULL) WHERE Folder.DateDeleted IS NULL"))
                };
            }
        }

        static List<LocationSummarySync> Summarise(IEnumerable<PlacementRow> enumRows)
        {
            // Name comes from the first row; every row in a group is joined from the same tag or
            // folder row, so all rows share that name.
            return enumRows.GroupBy(o => o.LocationID).Select(group =>
            {
                // The unchecked cast undoes ToDb, so -1 becomes ulong.MaxValue. When no row in the
                // group has a version, MakeVersion returns its initial values unchanged.
                VersionSync versionSync = SyncStorageBase.MakeVersion(group.Where(o => o.ServerVersion.HasValue).Select(o => unchecked((ulong)o.ServerVersion.Value)));
                // PageIDCount includes unversioned placements, so it can exceed the number of
                // versions summed.
                return new LocationSummarySync()
                {
                    LocationID = group.Key,
                    Name = group.First().Name,
                    PageIDMin = group.Min(o => o.PageID),
                    PageIDMax = group.Max(o => o.PageID),
                    PageIDCount = group.Count(),
                    MinServerVersion = versionSync.MinServerVersion,
                    CheckServerVersion = versionSync.CheckServerVersion,
                    MaxServerVersion = versionSync.MaxServerVersion
                };
            }).ToList();
        }
    }
}
