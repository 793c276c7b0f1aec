using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Persistance.CRM.Interface
{
    /// <summary>
    /// Reads and writes the rows of the table of entity T; key objects are anonymous objects whose
    /// property names are column names
    /// </summary>
    public interface ICRUDOperator<T>
    {
        /// <summary>
        /// "SELECT Table.Column AS Column, ... FROM Table " (ends in a space, no WHERE)
        /// </summary>
        string SelectStatement { get; }

        /// <summary>
        /// Every row (live rows only where the table has DateDeleted)
        /// </summary>
        IEnumerable<T> FetchAll(IScopeConnection scopeConnection);

        /// <summary>
        /// The rows of a complete SELECT statement
        /// </summary>
        IEnumerable<T> FetchWhere(IScopeConnection scopeConnection, string strSQL, object param = null);

        /// <summary>
        /// The row matching the keys (deleted or not), or default
        /// </summary>
        T FetchSingle(IScopeConnection scopeConnection, object keys);

        /// <summary>
        /// Inserts the row, stamping its dates and client version when unset
        /// </summary>
        void Insert(IScopeConnection scopeConnection, T entity);

        /// <summary>
        /// Inserts the rows in one scope
        /// </summary>
        void Insert(IScopeConnection scopeConnection, IEnumerable<T> entities);

        /// <summary>
        /// Deletes the rows matching the keys: softly where the table has DateDeleted; returns the count
        /// </summary>
        int DeleteWhere(IScopeConnection scopeConnection, object keys);

        /// <summary>
        /// Revives the soft-deleted rows matching the keys; returns the count
        /// </summary>
        int UnDeleteWhere(IScopeConnection scopeConnection, object keys);

        /// <summary>
        /// Finds the row by keys and applies fnUpdate (written when it changed anything or
        /// updateLastModifyTime is set); when missing and bInsertIfMissing, inserts fnLoad() after fnUpdate
        /// </summary>
        T FetchUpdate(IScopeConnection scopeConnection, object keys, Func<T> fnLoad, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false);

        /// <summary>
        /// As FetchUpdate, applying fnUpdate to a found row only when fnNeedsUpdate says so
        /// </summary>
        T FetchUpdate(IScopeConnection scopeConnection, object keys, Func<T> fnLoad, Func<T, bool> fnNeedsUpdate, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false);

        /// <summary>
        /// As FetchUpdate, finding the row by a WHERE condition (without the keyword)
        /// </summary>
        T FetchUpdate(IScopeConnection scopeConnection, string strWhere, object whereParams, Func<T> fnLoad, Action<T> fnUpdate,
            bool bInsertIfMissing = true, bool updateLastModifyTime = false);

        /// <summary>
        /// Updates an existing row only; returns default when missing
        /// </summary>
        T FetchUpdate(IScopeConnection scopeConnection, object keys, Action<T> fnUpdate, bool updateLastModifyTime = false);
    }
}
