using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dapper;
using WelmeLio.Core.Data.Schema.Model;

namespace WelmeLio.Core.Data.Persistance.Helper
{
    /// <summary>
    /// Reads the definition of an existing table from the database
    /// </summary>
    public static class SchemaExchange
    {
        #region Row shapes

        private class ColumnInfo
        {
            public long cid { get; set; }
            public string name { get; set; }
            public string type { get; set; }
            /// <summary>
            /// notnull is 1 for a NOT NULL column and 0 otherwise.
            /// </summary>
            public long notnull { get; set; }
            public string dflt_value { get; set; }
            /// <summary>
            /// pk is 0 for a column outside the key, otherwise its 1-based position in the key.
            /// </summary>
            public long pk { get; set; }
        }

        private class IndexListInfo
        {
            public string name { get; set; }
            /// <summary>
            /// origin is "c" for CREATE INDEX, "u" for a UNIQUE constraint and "pk" for a primary
            /// key.
            /// </summary>
            public string origin { get; set; }
        }

        private class IndexColumnInfo
        {
            public long seqno { get; set; }
            public string name { get; set; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Columns, primary key and created indexes of the table as they are in the database
        /// </summary>
        public static Table FromTable(DbConnection connection, string strTableName, ITypeConverter typeConverter)
        {
            DbTransaction transaction = ConnectionTransactions.Get(connection);
            // Embedded quotes are doubled, so my"t becomes "my""t".
            string strQuoted = "\"" + strTableName.Replace("\"", "\"\"") + "\"";
            Table table = new Table() { Name = strTableName };
            // ToList because the rows are read twice: once for the columns and once for the key.
            List<ColumnInfo> listColumns = connection.Query<ColumnInfo>("PRAGMA table_info(" + strQuoted + ")", transaction: transaction).ToList();
            foreach (ColumnInfo columnInfo in listColumns.OrderBy(o => o.cid))
            {
                table.Columns.Add(new Column()
                {
                    Name = columnInfo.name,
                    SqlType = columnInfo.type,
                    IsNullable = columnInfo.notnull == 0,
                    DefaultValue = columnInfo.dflt_value
                });
            }
            // With pk values a=2 and b=1 the key is [b, a].
            table.PrimaryKey.AddRange(listColumns.Where(o => o.pk > 0).OrderBy(o => o.pk).Select(o => o.name));
            foreach (IndexListInfo indexInfo in connection.Query<IndexListInfo>("PRAGMA index_list(" + strQuoted + ")", transaction: transaction))
            {
                // Indexes created by constraints come from the table's own definition, so only "c"
                // indexes are kept.
                if (indexInfo.origin != "c")
                {
                    continue;
                }
                Index index = new Index() { Name = indexInfo.name, TableName = strTableName };
                index.Columns.AddRange(connection.Query<IndexColumnInfo>(
                        "PRAGMA index_info(\"" + indexInfo.name.Replace("\"", "\"\"") + "\")", transaction: transaction)
                    .OrderBy(o => o.seqno).Select(o => o.name));
                table.Indexes.Add(index);
            }
            return table;
        }

        #endregion
    }
}
