namespace WelmeLio.Core.Data.Persistance
{
    /// <summary>
    /// Text forms particular to one SQL dialect
    /// </summary>
    public interface ISqlDialect
    {
        /// <summary>
        /// Turns search text into a LIKE pattern matching it literally, wrapped in % when bContains
        /// </summary>
        string FormatOpenQueryString(string strSearch, bool bContains);

        /// <summary>
        /// Quotes a table, column or index name
        /// </summary>
        string QuoteName(string strName);
    }
}
