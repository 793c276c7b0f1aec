namespace WelmeLio.Core.Data.Schema.Model
{
    /// <summary>
    /// A column of a table definition
    /// </summary>
    public class Column
    {
        /// <summary>
        /// Column name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Declared column type, e.g. "VARCHAR(255)"
        /// </summary>
        public string SqlType { get; set; }

        /// <summary>
        /// True when NULL is allowed
        /// </summary>
        public bool IsNullable { get; set; }

        /// <summary>
        /// SQL literal of the default value, or null
        /// </summary>
        public string DefaultValue { get; set; }
    }
}
