using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dapper;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Schema.Model;

namespace WelmeLio.Core.Data.Persistance.CRM.Helper
{
    /// <summary>
    /// CRUD on the table of entity T, built from its table definition. Where T has DateDeleted
    /// (ITrackDeleteItem) deletes are soft; writes stamp DateModified (ITrackItem) and count up
    /// ClientVersion (ISyncItem)
    /// </summary>
    public class CRUDOperator<T> : ICRUDOperator<T>
    {
        #region Fields

        private readonly ISqlDialect _dialect;
        private readonly Table _table;
        private readonly PropertyInfo[] _arProperties;
        private readonly string[] _arKeys;
        private readonly bool _bSoftDelete;
        private readonly string _strSelect;
        private readonly string _strInsert;
        private readonly string _strUpdate;
        private readonly string _strTable;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the statements for the factory's dialect
        /// </summary>
        public CRUDOperator(IDataFactory dataFactory)
        {
            _dialect = dataFactory.Dialect;
            _table = new DTOParser(dataFactory.TypeConverter).GetTableDefinition<T>();
            _arProperties = DTOParser.GetColumnProperties(typeof(T)).ToArray();
            _arKeys = (_table.PrimaryKey.Count > 0) ? _table.PrimaryKey.ToArray() : _arProperties.Select(o => o.Name).ToArray();
            _bSoftDelete = typeof(ITrackDeleteItem).IsAssignableFrom(typeof(T));
            _strTable = _dialect.QuoteName(_table.Name);

            _strSelect = "SELECT " + string.Join(", ", _arProperties.Select(o => _strTable + "." + _dialect.QuoteName(o.Name) + " AS " + o.Name)) +
                         " FROM " + _strTable + " ";
            _strInsert = "INSERT INTO " + _strTable + " (" + string.Join(", ", _arProperties.Select(o => _dialect.QuoteName(o.Name))) +
                         ") VALUES (" + string.Join(", ", _arProperties.Select(o => "@" + o.Name)) + ")";
            var listSet = _arProperties.Where(o => !_arKeys.Contains(o.Name)).Select(o => _dialect.QuoteName(o.Name) + " = @" + o.Name).ToList();
            _strUpdate = (listSet.Count == 0) ? null :
                "UPDATE " + _strTable + " SET " + string.Join(", ", listSet) + " WHERE " +
                string.Join(" AND ", _arKeys.Select(o => _dialect.QuoteName(o) + " = @" + o));
        }

        #endregion

        #region ICRUDOperator

        /// <summary>
        /// "SELECT Table.Column AS Column, ... FROM Table "
        /// </summary>
        public string SelectStatement => _strSelect;

        /// <summary>
        /// Every row; live rows only where the table has DateDeleted
        /// </summary>
        public IEnumerable<T> FetchAll(IScopeConnection scopeConnection)
        {
            string strSQL = _bSoftDelete ? _strSelect + "WHERE " + _strTable + ".\"DateDeleted\" IS NULL" : _strSelect;
            return FetchWhere(scopeConnection, strSQL);
        }

        /// <summary>
        /// Rows of a complete SELECT statement
        /// </summary>
        public IEnumerable<T> FetchWhere(IScopeConnection scopeConnection, string strSQL, object param = null)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                return scopeInstance.FetchAll<T>(strSQL, param);
            }
        }

        /// <summary>
        /// The row matching the keys, deleted or not; default when none
        /// </summary>
        public T FetchSingle(IScopeConnection scopeConnection, object keys)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                return scopeInstance.FetchSingle<T>(_strSelect + "WHERE " + MakeKeyWhere(keys), keys);
            }
        }

        /// <summary>
        /// Inserts the row; an unset DateCreated becomes now and an unset DateModified DateCreated; a
        /// row the server never saw (no ServerVersion) gets ClientVersion 1 so sync pushes it
        /// </summary>
        public void Insert(IScopeConnection scopeConnection, T entity)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                InsertRow(scopeInstance, entity);
            }
        }

        /// <summary>
        /// Inserts the rows in one scope
        /// </summary>
        public void Insert(IScopeConnection scopeConnection, IEnumerable<T> entities)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                foreach (T entity in entities)
                {
                    InsertRow(scopeInstance, entity);
                }
            }
        }

        /// <summary>
        /// Soft-deletes the live rows matching the keys where the table has DateDeleted (stamping
        /// DateModified and counting ClientVersion up), else deletes them; returns the count
        /// </summary>
        public int DeleteWhere(IScopeConnection scopeConnection, object keys)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                string strWhere = MakeKeyWhere(keys);
                if (!_bSoftDelete)
                {
                    return scopeInstance.Execute("DELETE FROM " + _strTable + " WHERE " + strWhere, keys);
                }
                DynamicParameters param = new DynamicParameters(keys);
                param.Add("__dateChange", DateTime.Now);
                return scopeInstance.Execute("UPDATE " + _strTable + " SET \"DateDeleted\" = @__dateChange" + MakeStamp() +
                                             " WHERE " + strWhere + " AND \"DateDeleted\" IS NULL", param);
            }
        }

        /// <summary>
        /// Revives the soft-deleted rows matching the keys; returns the count
        /// </summary>
        public int UnDeleteWhere(IScopeConnection scopeConnection, object keys)
        {
            if (!_bSoftDelete)
            {
                return 0;
            }
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                DynamicParameters param = new DynamicParameters(keys);
                param.Add("__dateChange", DateTime.Now);
                return scopeInstance.Execute("UPDATE " + _strTable + " SET \"DateDeleted\" = NULL" + MakeStamp() +
                                             " WHERE " + MakeKeyWhere(keys) + " AND \"DateDeleted\" IS NOT NULL", param);
            }
        }

        /// <summary>
        /// Finds the row by keys (deleted or not) and applies fnUpdate; inserts fnLoad() after
        /// fnUpdate when missing and bInsertIfMissing, and then also revives a soft-deleted row
        /// </summary>
        public T FetchUpdate(IScopeConnection scopeConnection, object keys, Func<T> fnLoad, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false)
        {
            return FetchUpdate(scopeConnection, keys, fnLoad, null, fnUpdate, bInsertIfMissing, updateLastModifyTime);
        }

        /// <summary>
        /// As FetchUpdate; a found row is changed only when fnNeedsUpdate says so
        /// </summary>
        public T FetchUpdate(IScopeConnection scopeConnection, object keys, Func<T> fnLoad, Func<T, bool> fnNeedsUpdate, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                T entity = scopeInstance.FetchSingle<T>(_strSelect + "WHERE " + MakeKeyWhere(keys), keys);
                return Apply(scopeInstance, entity, fnLoad, fnNeedsUpdate, fnUpdate, bInsertIfMissing, updateLastModifyTime);
            }
        }

        /// <summary>
        /// As FetchUpdate, finding the row by a condition; only live rows are found where the table has DateDeleted
        /// </summary>
        public T FetchUpdate(IScopeConnection scopeConnection, string strWhere, object whereParams, Func<T> fnLoad, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false)
        {
            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                string strSQL = _strSelect + "WHERE (" + strWhere + ")" + (_bSoftDelete ? " AND " + _strTable + ".\"DateDeleted\" IS NULL" : "");
                T entity = scopeInstance.FetchSingle<T>(strSQL, whereParams);
                return Apply(scopeInstance, entity, fnLoad, null, fnUpdate, bInsertIfMissing, updateLastModifyTime);
            }
        }

        /// <summary>
        /// Updates an existing row only; default when missing
        /// </summary>
        public T FetchUpdate(IScopeConnection scopeConnection, object keys, Action<T> fnUpdate, bool updateLastModifyTime = false)
        {
            return FetchUpdate(scopeConnection, keys, null, null, fnUpdate, false, updateLastModifyTime);
        }

        #endregion

        #region Helpers

        private T Apply(IScopeInstance scopeInstance, T entity, Func<T> fnLoad, Func<T, bool> fnNeedsUpdate, Action<T> fnUpdate,
            bool bInsertIfMissing, bool bUpdateLastModifyTime)
        {
            if (entity == null)
            {
                if (!bInsertIfMissing || fnLoad == null)
                {
                    return default;
                }
                entity = fnLoad();
                fnUpdate?.Invoke(entity);
                InsertRow(scopeInstance, entity);
                return entity;
            }
            object[] arBefore = _arProperties.Select(o => o.GetValue(entity)).ToArray();
            // A soft-deleted row found where the row is asked to exist is revived in place
            if (bInsertIfMissing && entity is ITrackDeleteItem deleteItem && deleteItem.DateDeleted.HasValue)
            {
                deleteItem.DateDeleted = null;
            }
            if (fnNeedsUpdate == null || fnNeedsUpdate(entity))
            {
                fnUpdate?.Invoke(entity);
            }
            bool bChanged = false;
            for (int i = 0; i < _arProperties.Length && !bChanged; i++)
            {
                bChanged = !ValueEquals(arBefore[i], _arProperties[i].GetValue(entity));
            }
            if ((bChanged || bUpdateLastModifyTime) && _strUpdate != null)
            {
                if (entity is ITrackItem trackItem)
                {
                    trackItem.DateModified = DateTime.Now;
                }
                if (entity is ISyncItem syncItem)
                {
                    syncItem.ClientVersion++;
                }
                scopeInstance.Execute(_strUpdate, entity);
            }
            return entity;
        }

        private void InsertRow(IScopeInstance scopeInstance, T entity)
        {
            if (entity is ITrackItem trackItem)
            {
                if (trackItem.DateCreated == default)
                {
                    trackItem.DateCreated = DateTime.Now;
                }
                if (!trackItem.DateModified.HasValue)
                {
                    trackItem.DateModified = trackItem.DateCreated;
                }
            }
            if (entity is ISyncItem syncItem && syncItem.ClientVersion == 0 && !syncItem.ServerVersion.HasValue)
            {
                syncItem.ClientVersion = 1;
            }
            scopeInstance.Execute(_strInsert, entity);
        }

        private string MakeStamp()
        {
            string strStamp = string.Empty;
            if (typeof(ITrackItem).IsAssignableFrom(typeof(T)))
            {
                strStamp += ", \"DateModified\" = @__dateChange";
            }
            if (typeof(ISyncItem).IsAssignableFrom(typeof(T)))
            {
                strStamp += ", \"ClientVersion\" = \"ClientVersion\" + 1";
            }
            return strStamp;
        }

        /// <summary>
        /// "Column = @property AND ..." from the key object's properties; names match columns in any case
        /// </summary>
        private string MakeKeyWhere(object keys)
        {
            var listParts = new List<string>();
            foreach (PropertyInfo property in keys.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo column = _arProperties.FirstOrDefault(o => string.Equals(o.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                string strColumn = _strTable + "." + _dialect.QuoteName(column?.Name ?? property.Name);
                listParts.Add(strColumn + " = @" + property.Name);
            }
            if (listParts.Count == 0)
            {
                throw new ArgumentException("The key object has no properties", nameof(keys));
            }
            return string.Join(" AND ", listParts);
        }

        private static bool ValueEquals(object objA, object objB)
        {
            if (objA is byte[] abA && objB is byte[] abB)
            {
                return StructuralComparisons.StructuralEqualityComparer.Equals(abA, abB);
            }
            return Equals(objA, objB);
        }

        #endregion
    }
}
