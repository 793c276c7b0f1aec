using System;
using System.Collections.Generic;
using Linker.Storage.Persistence.Mapper;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using Linker.Storage.Contract.Interface.Storage.Other;

namespace Linker.Storage.Persistence.Storage.Other
{
    /// <summary>
    /// AutoFilerStore
    /// </summary>
    public class AutoFilerStorage : IAutoFilerStorage
    {
        /// <summary>
        /// Scope instance
        /// </summary>
        private readonly IScopeConnection _scopeConnection = null;
        /// <summary>
        /// CRUDOperator
        /// </summary>
        private readonly ICRUDOperator<AutoFilerEntity> _crudOperator = null;

        /// <summary>
        /// buildr
        /// </summary>
        /// <param name="scopeConnection">Connection</param>
        internal AutoFilerStorage(IScopeConnection scopeConnection)
        {
            // Both stores share one scope connection; the operator is taken from a cache keyed to
            // that connection, so it must be assigned after the connection field.
            _scopeConnection = scopeConnection;
            _crudOperator = CRUDOperatorCache.Operator<AutoFilerEntity>(_scopeConnection);
        }

        /// <summary>
        /// Completely lock the database (not just this repository) and hold until disposal.
        /// When doing a lot of updates in a short session, this will reduce disk IO by allowing ADO.NET
        /// to keep db connect alive. When turned off, every command closes the connect which
        /// force visits a disk sync.
        /// </summary>
        /// <returns>Disposable instance</returns>
        public IDisposable EnterLargeUpdate()
        {
            // The returned lock spans the whole database, so callers must dispose it promptly or
            // every other repository on this connection waits.
            return _scopeConnection.EnterLock();
        }

        /// <summary>
        /// Get all autofile ids
        /// </summary>
        /// <returns>List of id and name</returns>
        public IEnumerable<AutoFilerRef> FetchAll()
        {
            // Results stream lazily: the query runs only as the caller enumerates, and each row is
            // mapped as it is yielded.
            foreach (var entity in _crudOperator.FetchAll(_scopeConnection))
            {
                var dto = AutoFilerMapper.ToDTO(entity);
                yield return (dto);
            }
        }

        /// <summary>
        /// Get autofile by id
        /// </summary>
        /// <param name="id">Explicitly defined asset Id</param>
        /// <returns>Matching Asset record</returns>
        public AutoFilerRef GetItem(Guid id)
        {
            AutoFilerRef dtoResult = null;

            // Lookup is by ID alone, so unlike FindItem this does not filter on DateDeleted and
            // can return a soft-deleted record.
            AutoFilerEntity result = _crudOperator.FetchSingle(_scopeConnection, new { ID = id });
            if (result != null)
            {
                dtoResult = AutoFilerMapper.ToDTO(result);
            }

            return dtoResult;
        }

        /// <summary>
        /// Find autofiler named
        /// </summary>
        /// <param name="strName">name</param>
        /// <returns>Autofiler</returns>
        public AutoFilerRef FindItem(string strName)
        {
            AutoFilerRef dtoResult = null;

            AutoFilerEntity result = null;
            // The SQL fragment is appended straight after the cached select text, so that text
            // must end with whitespace for the WHERE clause to parse.
            string strSQL = _crudOperator.SelectStatement;
            strSQL += "WHERE Name = @Name AND DateDeleted IS NULL";
            // Soft-deleted rows are excluded here, so a name freed by a deletion can match a newer
            // record.
            using (var scopeInstance = _scopeConnection.EnterUpdate())
            {
                result = scopeInstance.FetchSingle<AutoFilerEntity>(strSQL, new { Name = strName });
            }

            if (result != null)
            {
                dtoResult = AutoFilerMapper.ToDTO(result);
            }

            return dtoResult;
        }

        /// <summary>
        /// Add new autofile stub
        /// </summary>
        /// <param name="item">asset to add, key regenerated</param>
        /// <returns>Newly added asset record</returns>
        public AutoFilerRef AddItem(AutoFilerRef item)
        {
            AutoFilerRef dtoNew = null;

            // Matching is by name rather than ID, so adding a name that already exists updates
            // that row in place instead of inserting a duplicate.
            AutoFilerEntity result = _crudOperator.FetchUpdate(_scopeConnection
                                                                , "Name = @name"
                                                                , new { name = item.Name }
                                                                , () => AutoFilerMapper.ToEntity(item)
                                                                , (AutoFilerEntity dto) => AutoFilerMapper.UpdateEntity(item, dto)
                                                                , true);
            // The returned DTO merges the stored row back into the caller's item, which carries
            // the key the store assigned.
            dtoNew = AutoFilerMapper.UpdateDTO(result, item);

            return dtoNew;
        }

        /// <summary>
        /// Modify autofile stub (not value)
        /// </summary>
        /// <param name="item">Content to update by uid</param>
        /// <returns>Updated comtent record</returns>
        public AutoFilerRef UpdateItem(AutoFilerRef item)
        {
            AutoFilerRef dtoNew = null;

            // This is an upsert on ID: an unknown ID creates a new row from the item instead of
            // failing.
            AutoFilerEntity result = _crudOperator.FetchUpdate(_scopeConnection
                                                                , new { ID = item.ID }
                                                                , () => AutoFilerMapper.ToEntity(item)
                                                                , (AutoFilerEntity dto) => AutoFilerMapper.UpdateEntity(item, dto)
                                                                , true);
            dtoNew = AutoFilerMapper.UpdateDTO(result, item);

            return dtoNew;
        }

        /// <summary>
        /// Delete autofile
        /// </summary>
        /// <param name="item">autofile to delete by uid</param>
        public void DeleteItem(AutoFilerRef item)
        {
            // Deletion is by ID only, so no other field of the item is consulted.
            _crudOperator.DeleteWhere(_scopeConnection, new { ID = item.ID });
        }

        /// <summary>
        /// Fetch autofile data
        /// </summary>
        /// <param name="id">autofile id</param>
        /// <returns>autofile data</returns>
        public string FetchData(Guid id)
        {
            string strResult = null;

            // The read runs under the database lock so the value is not seen half way through an
            // UpdateData on the same connection.
            using (_scopeConnection.EnterLock())
            {
                AutoFilerEntity filerData = _crudOperator.FetchSingle(_scopeConnection, new { ID = id });
                if (filerData != null)
                {
                    // Returns null both when the ID is unknown and when the stored value is null;
                    // callers cannot tell the two apart.
                    strResult = filerData.Value;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Update autofile data
        /// </summary>
        /// <param name="id">Id of record</param>
        /// <param name="strValue">create/overwrite data</param>
        public void UpdateData(Guid id, string strValue)
        {
            using (_scopeConnection.EnterUpdate())
            {
                // No create callback is passed, so this only changes Value on a row that already
                // exists.
                _crudOperator.FetchUpdate(_scopeConnection
                                            , new { ID = id }
                                            , (AutoFilerEntity dto) => { dto.Value = strValue; }
                                            , true);
            }
        }

    }
}
