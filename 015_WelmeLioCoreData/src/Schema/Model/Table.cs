using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Model
{
    /// <summary>
    /// Definition of a table: columns, primary key and indexes
    /// </summary>
    public class Table
    {
        /// <summary>
        /// Table name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Columns in order
        /// </summary>
        public List<Column> Columns { get; set; } = new List<Column>();

        /// <summary>
        /// Names of the primary key columns in order; empty when the table has none
        /// </summary>
        public List<string> PrimaryKey { get; set; } = new List<string>();

        /// <summary>
        /// Indexes other than the primary key
        /// </summary>
        public List<Index> Indexes { get; set; } = new List<Index>();
    }
}
