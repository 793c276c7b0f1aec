using System.Text;

namespace WelmeLio.Core.Text.Extensions
{
    /// <summary>
    /// Helpers on strings
    /// </summary>
    public static class StringExtensions
    {
        #region Methods

        /// <summary>
        /// Upper-cases the first letter of each word (words split by anything not a letter or digit)
        /// and lower-cases the rest, e.g. "og:title" gives "Og:Title"
        /// </summary>
        public static string CaseCapitalise(this string strText)
        {
            StringBuilder stringBuilder = new StringBuilder(strText.Length);
            bool bWordStart = true;
            foreach (char c in strText)
            {
                if (char.IsLetterOrDigit(c))
                {
                    stringBuilder.Append(bWordStart ? char.ToUpperInvariant(c) : char.ToLowerInvariant(c));
                    bWordStart = false;
                }
                else
                {
                    stringBuilder.Append(c);
                    bWordStart = true;
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Puts a space before each capital that follows a lower-case letter or digit, e.g.
        /// "SelectTarget" gives "Select Target"
        /// </summary>
        public static string AddSpace(this string strText)
        {
            StringBuilder stringBuilder = new StringBuilder(strText.Length + 8);
            for (int intIndex = 0; intIndex < strText.Length; intIndex++)
            {
                char c = strText[intIndex];
                if (intIndex > 0 && char.IsUpper(c) && char.IsLetterOrDigit(strText[intIndex - 1]) && !char.IsUpper(strText[intIndex - 1]))
                {
                    stringBuilder.Append(' ');
                }
                stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// True when the whole text matches the pattern, where '*' stands for any run of characters
        /// and '?' for one character
        /// </summary>
        public static bool IsWildcardMatch(this string strText, string strPattern, bool bIgnoreCase)
        {
            if (strText == null || strPattern == null)
            {
                return false;
            }
            int intText = 0, intPattern = 0, intStarPattern = -1, intStarText = -1;
            while (intText < strText.Length)
            {
                if (intPattern < strPattern.Length && strPattern[intPattern] == '*')
                {
                    intStarPattern = ++intPattern;
                    intStarText = intText;
                }
                else if (intPattern < strPattern.Length &&
                         (strPattern[intPattern] == '?' || CharEquals(strPattern[intPattern], strText[intText], bIgnoreCase)))
                {
                    intPattern++;
                    intText++;
                }
                else if (intStarPattern >= 0)
                {
                    intPattern = intStarPattern;
                    intText = ++intStarText;
                }
                else
                {
                    return false;
                }
            }
            while (intPattern < strPattern.Length && strPattern[intPattern] == '*')
            {
                intPattern++;
            }
            return intPattern == strPattern.Length;
        }

        private static bool CharEquals(char cA, char cB, bool bIgnoreCase)
        {
            return bIgnoreCase ? char.ToUpperInvariant(cA) == char.ToUpperInvariant(cB) : cA == cB;
        }

        #endregion
    }
}
