using System.Text;
using WelmeLio.Core.Data.Persistance;

namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// SQLite text forms. LIKE on connections of this factory takes '\' as escape character (see
    /// SQLiteLike), so search text is matched literally
    /// </summary>
    public class SQLiteDialect : ISqlDialect
    {
        #region Constants

        /// <summary>
        /// The escape character of LIKE patterns
        /// </summary>
        public const char LIKE_ESCAPE = '\\';

        #endregion

        #region Methods

        /// <summary>
        /// Escapes '%', '_' and '\' in the search text and wraps it in '%' when bContains
        /// </summary>
        public string FormatOpenQueryString(string strSearch, bool bContains)
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (bContains)
            {
                stringBuilder.Append('%');
            }
            foreach (char c in strSearch ?? string.Empty)
            {
                if (c == '%' || c == '_' || c == LIKE_ESCAPE)
                {
                    stringBuilder.Append(LIKE_ESCAPE);
                }
                stringBuilder.Append(c);
            }
            if (bContains)
            {
                stringBuilder.Append('%');
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Quotes a name in double quotes
        /// </summary>
        public string QuoteName(string strName)
        {
            return "\"" + strName.Replace("\"", "\"\"") + "\"";
        }

        #endregion
    }
}
