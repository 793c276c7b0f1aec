/*
 * Decides whether a table definition differs from another one, usually the one SchemaExchange read
 * from the database. Columns are compared by position, the primary key by order, and indexes by
 * name and then by column order. It returns at the first difference it finds.
 */
using System;
using System.Linq;
using WelmeLio.Core.Data.Schema.Model;
using Index = WelmeLio.Core.Data.Schema.Model.Index;

namespace WelmeLio.Core.Data.Schema.Extensions
{
    /// <summary>
    /// Comparison of table definitions
    /// </summary>
    public static class TableExtensions
    {
        /// <summary>
        /// True when the columns (name, type, nullability, default), the primary key or the indexes differ
        /// </summary>
        public static bool IsDifferent(this Table tableCurrent, Table tableExisting)
        {
            // A null existing table counts as different. Checking the counts first also keeps the
            // indexed loop below within range.
            if (tableExisting == null || tableCurrent.Columns.Count != tableExisting.Columns.Count)
            {
                return true;
            }
            for (int i = 0; i < tableCurrent.Columns.Count; i++)
            {
                Column columnCurrent = tableCurrent.Columns[i];
                Column columnExisting = tableExisting.Columns[i];
                // Because columns are matched by position, the same columns in a new order count
                // as different. Names and types ignore case, so "varchar(255)" equals
                // "VARCHAR(255)". Defaults must match exactly, so 'a' and 'A' differ.
                if (!string.Equals(columnCurrent.Name, columnExisting.Name, StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(columnCurrent.SqlType, columnExisting.SqlType, StringComparison.OrdinalIgnoreCase) ||
                    columnCurrent.IsNullable != columnExisting.IsNullable ||
                    !string.Equals(columnCurrent.DefaultValue, columnExisting.DefaultValue, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            // Order matters here: a key on (a, b) differs from one on (b, a).
            if (!tableCurrent.PrimaryKey.SequenceEqual(tableExisting.PrimaryKey, StringComparer.OrdinalIgnoreCase))
            {
                return true;
            }
            // Equal counts, plus a name match for every current index, mean the two index sets
            // match, given that index names are unique.
            if (tableCurrent.Indexes.Count != tableExisting.Indexes.Count)
            {
                return true;
            }
            foreach (Index indexCurrent in tableCurrent.Indexes)
            {
                Index indexExisting = tableExisting.Indexes.FirstOrDefault(o => string.Equals(o.Name, indexCurrent.Name, StringComparison.OrdinalIgnoreCase));
                // Index columns are compared in order, ignoring case; TableName is not compared.
                if (indexExisting == null || !indexCurrent.Columns.SequenceEqual(indexExisting.Columns, StringComparer.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
