/*
 * Matches text against a LIKE pattern in one pass with backtracking: Like remembers the pattern
 * position after the latest '%' and the text position where it began, and on a mismatch retries
 * from there with one more text character skipped. Matches tests one pattern element against one
 * character, ignoring case, and moves the pattern index only on success.
 */
namespace WelmeLio.Core.Data.FactorySQLite
{
    /// <summary>
    /// The LIKE operator as registered on every connection: '%' any run, '_' one character, '\'
    /// takes the next character literally; case is ignored
    /// </summary>
    public static class SQLiteLike
    {
        /// <summary>
        /// True when strText matches strPattern; null when either is null
        /// </summary>
        public static bool? Like(string strPattern, string strText)
        {
            if (strPattern == null || strText == null)
            {
                return null;
            }
            int intPattern = 0, intText = 0;
            // -1 means no '%' has been seen yet, so any mismatch fails at once.
            int intStarPattern = -1, intStarText = -1;
            while (intText < strText.Length)
            {
                if (intPattern < strPattern.Length && strPattern[intPattern] == '%')
                {
                    intStarPattern = ++intPattern;
                    intStarText = intText;
                    continue;
                }
                if (intPattern < strPattern.Length && Matches(strPattern, ref intPattern, strText[intText]))
                {
                    intText++;
                    continue;
                }
                if (intStarPattern < 0)
                {
                    return false;
                }
                // The last '%' swallows one more text character. For pattern a%c and text abc, 'b'
                // fails against 'c', so the pattern goes back to 'c' and the text moves on to 'c',
                // which matches.
                intPattern = intStarPattern;
                intText = ++intStarText;
            }
            // Leftover '%' match an empty rest, so abc matches abc%%.
            while (intPattern < strPattern.Length && strPattern[intPattern] == '%')
            {
                intPattern++;
            }
            return intPattern == strPattern.Length;
        }

        private static bool Matches(string strPattern, ref int intPattern, char c)
        {
            char p = strPattern[intPattern];
            if (p == '_')
            {
                intPattern++;
                return true;
            }
            int intNext = intPattern + 1;
            // A '\' that ends the pattern has nothing to escape and is compared as itself.
            if (p == SQLiteDialect.LIKE_ESCAPE && intNext < strPattern.Length)
            {
                p = strPattern[intNext];
                intNext++;
            }
            if (char.ToUpperInvariant(p) == char.ToUpperInvariant(c))
            {
                intPattern = intNext;
                return true;
            }
            return false;
        }
    }
}
