using WelmeLio.Core.Data.Persistance;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// Dialect and type mapping of SQLite
    /// </summary>
    public class SQLiteDataFactory : IDataFactory
    {
        /// <summary>
        /// The one factory instance
        /// </summary>
        public static readonly SQLiteDataFactory Instance = new SQLiteDataFactory();

        /// <summary>
        /// SQLite text forms
        /// </summary>
        public ISqlDialect Dialect { get; } = new SQLiteDialect();

        /// <summary>
        /// SQLite column types
        /// </summary>
        public ITypeConverter TypeConverter => SqlTypeConverter.Default;
    }
}
