using System.Text;

namespace WelmeLio.Core.Text.Cleaner
{
    /// <summary>
    /// Folds every run of white space and control characters into one separator and trims the
    /// ends, e.g. "  My\r\n\tPage " becomes "My Page" with a space separator.
    /// </summary>
    public class TextCleanerSpace
    {
        private readonly string _strSeparator;

        /// <summary>
        /// Creates a cleaner that puts the separator where white space was.
        /// </summary>
        public TextCleanerSpace(string strSeparator)
        {
            _strSeparator = strSeparator ?? string.Empty;
        }

        /// <summary>
        /// The cleaned text; null stays null.
        /// </summary>
        public string CleanText(string strText)
        {
            if (strText == null)
                return null;

            StringBuilder sb = new StringBuilder(strText.Length);
            bool bGap = false;
            foreach (char ch in strText)
            {
                if (char.IsWhiteSpace(ch) || char.IsControl(ch))
                {
                    bGap = true;
                    continue;
                }
                if (bGap && sb.Length > 0)
                    sb.Append(_strSeparator);
                bGap = false;
                sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
