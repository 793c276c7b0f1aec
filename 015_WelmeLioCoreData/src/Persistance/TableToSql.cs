using System.Linq;
using Dapper;
using WelmeLio.Core.Data.Schema.Model;

namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// Writes the DDL for table definitions in the factory's dialect
    /// </summary>
    public class TableToSql
    {
        #region Fields

        private readonly ISqlDialect _dialect;

        #endregion

        #region Constructors

        /// <summary>
        /// Writes for the dialect of the factory
        /// </summary>
        public TableToSql(IDataFactory dataFactory)
        {
            _dialect = dataFactory.Dialect;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A scalar query giving the CREATE statement of the table, or NULL when it does not exist;
        /// the table name is bound as @name
        /// </summary>
        public CommandDefinition TableExistsStatement(Table table)
        {
            return new CommandDefinition("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @name", new { name = table.Name });
        }

        /// <summary>
        /// Renames the table
        /// </summary>
        public string RenameTableStatement(Table table, string strNewName)
        {
            return "ALTER TABLE " + _dialect.QuoteName(table.Name) + " RENAME TO " + _dialect.QuoteName(strNewName);
        }

        /// <summary>
        /// Creates the table with its columns and primary key
        /// </summary>
        public string CreateTableStatement(Table table)
        {
            var listParts = table.Columns.Select(o =>
                _dialect.QuoteName(o.Name) + " " + o.SqlType + (o.IsNullable ? "" : " NOT NULL") +
                (o.DefaultValue == null ? "" : " DEFAULT " + o.DefaultValue)).ToList();
            if (table.PrimaryKey.Count > 0)
            {
                listParts.Add("PRIMARY KEY (" + string.Join(", ", table.PrimaryKey.Select(_dialect.QuoteName)) + ")");
            }
            return "CREATE TABLE " + _dialect.QuoteName(table.Name) + " (" + string.Join(", ", listParts) + ")";
        }

        /// <summary>
        /// Copies the columns both definitions share from strFromTable into the current table; a NULL
        /// going into a NOT NULL column takes the column's default
        /// </summary>
        public string MakeInsertIntoStatement(Table tableCurrent, Table tableOld, string strFromTable)
        {
            var listShared = tableCurrent.Columns
                .Where(o => tableOld.Columns.Any(c => string.Equals(c.Name, o.Name, System.StringComparison.OrdinalIgnoreCase)))
                .ToList();
            string strTarget = string.Join(", ", listShared.Select(o => _dialect.QuoteName(o.Name)));
            string strSource = string.Join(", ", listShared.Select(o =>
                (!o.IsNullable && o.DefaultValue != null)
                    ? "COALESCE(" + _dialect.QuoteName(o.Name) + ", " + o.DefaultValue + ")"
                    : _dialect.QuoteName(o.Name)));
            return "INSERT INTO " + _dialect.QuoteName(tableCurrent.Name) + " (" + strTarget + ") SELECT " + strSource +
                   " FROM " + _dialect.QuoteName(strFromTable);
        }

        /// <summary>
        /// Drops the table
        /// </summary>
        public string DeleteTableStatement(string strTableName)
        {
            return "DROP TABLE " + _dialect.QuoteName(strTableName);
        }

        /// <summary>
        /// Creates the index when it does not exist
        /// </summary>
        public string CreateTableIndexStatement(Index index)
        {
            return "CREATE INDEX IF NOT EXISTS " + _dialect.QuoteName(index.Name) + " ON " + _dialect.QuoteName(index.TableName) +
                   " (" + string.Join(", ", index.Columns.Select(_dialect.QuoteName)) + ")";
        }

        #endregion
    }
}
