/*
 * Supplies tag data for list-delta synchronisation in four ways: live tag IDs, live tags modified
 * after a monitor's mark, IDs of tags deleted after its delete mark, and the last delete time kept
 * in the change record. The three query methods are iterators, so the update scope is entered and
 * the SQL executed only when enumeration starts. The scope is released when enumeration completes
 * or the enumerator is disposed. Every row goes to the DeltaMonitor just before it is yielded, so
 * a partial enumeration updates the monitor with only the rows read so far.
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
    public class TagFetch : IListDeltaStorage<Guid, Tag>
    {
        private readonly IScopeConnection _scopeConnection;
        /// <summary>
        /// Fetched from CRUDOperatorCache for this connection; only its SelectStatement is used
        /// here.
        /// </summary>
        private readonly ICRUDOperator<TagEntity> _crudOperator;

        internal TagFetch(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
            _crudOperator =
                CRUDOperatorCache.Operator<TagEntity>(_scopeConnection);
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
                        "SELECT ID FROM Tag WHERE DateDeleted IS NULL"))
                    yield return id;
            }
        }

        public IEnumerable<Tag> FetchAll(DeltaMonitor deltaMonitor)
        {
            dynamic param = new ExpandoObject();
            var statement = new StringBuilder();
            statement.Append(_crudOperator.SelectStatement);
            statement.AppendLine("WHERE DateDeleted IS NULL");
            // A null LastModified means a full fetch of live tags; otherwise only rows with
            // DateModified strictly greater than the mark are returned, so a row equal to the mark
            // is excluded.
            if (deltaMonitor.LastModified != null)
            {
                statement.AppendLine("AND DateModified > @dateModified");
                // Assigned only when the clause is appended, so the parameter object stays empty
                // for a full fetch.
                param.dateModified = deltaMonitor.LastModified;
            }
            using (var scopeInstance =
                _scopeConnection.EnterUpdate())
            {
                foreach (
                    TagEntity item in
                    DTOMacro.FetchAll<TagEntity>(
                        scopeInstance,
                        statement.ToString(),
                        param))
                {
                    // The monitor is given the entity before ToDTO maps it.
                    deltaMonitor.CheckModified(item);
                    yield return item.ToDTO();
                }
            }
        }

        public DateTime? FetchLastDelete()
        {
            // The change record is looked up by the literal table name, with no query against the
            // Tag table.
            return _scopeConnection.GetChange("Tag").LastDeleted;
        }

        public IEnumerable<Guid> FetchDeleted(DeltaMonitor deltaMonitor)
        {
            dynamic param = new ExpandoObject();
            var statement = new StringBuilder();
            statement.Append(
                "SELECT ID, DateCreated, DateModified, DateDeleted FROM Tag WHERE DateDeleted IS NOT NULL");
            if (deltaMonitor.LastDeleted != null)
            {
                // Needs its leading space because the base text was added with Append and ends
                // directly after "NOT NULL".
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
                    // Each deleted row reaches the monitor before its ID is yielded; the caller
                    // gets only the ID, while the selected date columns are available to the
                    // monitor.
                    deltaMonitor.CheckDeleted(item);
                    yield return item.ID;
                }
            }
        }
    }
}
