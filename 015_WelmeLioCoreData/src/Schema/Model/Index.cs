using System.Collections.Generic;

namespace WelmeLio.Core.Data.Schema.Model
{
    /// <summary>
    /// An index of a table definition
    /// </summary>
    public class Index
    {
        /// <summary>
        /// Index name, unique in the database
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of the indexed table
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Indexed columns in order
        /// </summary>
        public List<string> Columns { get; set; } = new List<string>();
    }
}
