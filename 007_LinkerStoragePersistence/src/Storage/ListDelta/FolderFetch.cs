/*
 * Supplies folder data for list-delta synchronisation: IDs of live folders, live folders changed
 * after a monitor's mark, IDs of folders deleted after its delete mark, and the last delete time
 * from the connection's change record. Each query method is a lazy iterator, so no update scope is
 * entered and no SQL runs until the caller enumerates. The scope stays open until enumeration
 * finishes or the enumerator is disposed. The DeltaMonitor is handed every row before that row is
 * yielded, so a caller that stops early leaves the monitor having seen only part of the rows.
 */
#region

using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Lifetime;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using WelmeLio.Core.Data.Persistance.CRM.Extensions;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
#endregion

namespace Linker.Storage.Persistence.Storage.ListDelta
{
    public class FolderFetch : IListDeltaStorage<Guid, Folder>
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Obtained from CRUDOperatorCache for this connection; only its SelectStatement is used
        /// here.
        /// </summary>
        private readonly ICRUDOperator<FolderEntity> _crudOperator;

        internal FolderFetch(IScopeConnection contextNavigation)
        {
            _scopeConnection = contextNavigation;
            _crudOperator =
                CRUDOperatorCache.Operator<FolderEntity>(_scopeConnection);
        }

        public IEnumerable<Guid> FetchAllIDs()
        {
            using (var scopeInstance =
                _scopeConnection.EnterUpdate())
            {
                foreach (
                    var id in
                    DTOMacro.FetchAll<Guid>(
                        scopeInstance,
                        "SELECT ID FROM Folder WHERE DateDeleted IS NULL"))
                    yield return id;
            }
        }

        public IEnumerable<Folder> FetchAll(DeltaMonitor deltaMonitor)
        {
            dynamic param = new ExpandoObject();
            var statement = new StringBuilder();
            statement.Append(_crudOperator.SelectStatement);
            statement.AppendLine("WHERE DateDeleted IS NULL");
            // With no LastModified mark every live folder is returned; with a mark, only rows
            // whose DateModified is strictly later, so a row stamped exactly at the mark is left
            // out.
            if (deltaMonitor.LastModified != null)
            {
                statement.AppendLine("AND DateModified > @dateModified");
                // The parameter is set only together with its clause, so the unfiltered query
                // carries no dateModified member.
                param.dateModified = deltaMonitor.LastModified;
            }
            using (var scopeInstance =
                _scopeConnection.EnterUpdate())
            {
                foreach (
                    FolderEntity item in
                    DTOMacro.FetchAll<FolderEntity>(
                        scopeInstance,
                        statement.ToString(),
                        param))
                {
                    // The monitor receives the raw entity, before it is mapped to the DTO.
                    deltaMonitor.CheckModified(item);
                    yield return item.ToDTO();
                }
            }
        }

        public DateTime? FetchLastDelete()
        {
            // Reads the change record keyed by the table name as a string, rather than querying
            // the Folder table itself.
            return _scopeConnection.GetChange("Folder").LastDeleted;
        }

        public IEnumerable<Guid> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            dynamic param = new ExpandoObject();
            var statement = new StringBuilder();
            statement.Append(
                "SELECT ID, DateCreated, DateModified, DateDeleted FROM Folder WHERE DateDeleted IS NOT NULL");
            if (deltaMonitor.LastDeleted != null)
            {
                // The leading space is required because the base statement was added with Append
                // and ends in "NOT NULL" with no trailing whitespace.
                statement.AppendLine(" AND DateDeleted > @dateDeleted");
                param.dateDeleted = deltaMonitor.LastDeleted;
            }
            using (var scopeInstance =
                _scopeConnection.EnterUpdate())
            {
                foreach (
                    DeletedItemView<Guid> item in
                    DTOMacro.FetchAll<DeletedItemView<Guid>>(
                        scopeInstance,
                        statement.ToString(),
                        param))
                {
                    // Runs for each deleted row before its ID is yielded; only the ID reaches the
                    // caller, while the selected date columns are available to the monitor.
                    deltaMonitor.CheckDeleted(item);
                    yield return item.ID;
                }
            }
        }
    }
}
