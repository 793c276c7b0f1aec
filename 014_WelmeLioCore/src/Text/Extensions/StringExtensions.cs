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

        #endregion
    }
}
