using System.Text;

namespace WelmeLio.Core.Text.Cleaner
{
    /// <summary>
    /// Keeps the words of a text and joins them with one separator: letters, digits and the
    /// marks inside words ('-', '_', '\'', '.', '&amp;', '+', '#') are kept, every other run of
    /// characters becomes the separator, and the ends are trimmed. E.g. " C# ; .NET |  tips "
    /// becomes "C# .NET tips" with a space separator.
    /// </summary>
    public class TextCleanerWord
    {
        private const string WordMarks = "-_'.&+#";
        private readonly string _strSeparator;

        /// <summary>
        /// Creates a cleaner that puts the separator between words.
        /// </summary>
        public TextCleanerWord(string strSeparator)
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
                if (!char.IsLetterOrDigit(ch) && WordMarks.IndexOf(ch) < 0)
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
