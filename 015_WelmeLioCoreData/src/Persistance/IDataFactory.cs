namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// What is particular to one kind of database: its SQL dialect and its type mapping
    /// </summary>
    public interface IDataFactory
    {
        /// <summary>
        /// The SQL dialect
        /// </summary>
        ISqlDialect Dialect { get; }

        /// <summary>
        /// The mapping between CLR types and column types
        /// </summary>
        ITypeConverter TypeConverter { get; }
    }
}
