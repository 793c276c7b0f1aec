using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.Serialisation.Argument
{
    /// <summary>
    /// Reads "Name=Value" lines such as those of an INI-style shortcut file;
    /// section lines ("[Section]"), comment lines (';' or '#') and lines without a separator
    /// are skipped.
    /// </summary>
    public class ParameterHeaderParser
    {
        /// <summary>
        /// Where reading stops.
        /// </summary>
        public enum ExitMode
        {
            /// <summary>Reads every line up to the end of the input.</summary>
            EndOfInput
        }

        /// <summary>
        /// One name and its value, both trimmed.
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// The name before the separator.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The text after the separator.
            /// </summary>
            public string Value { get; set; }
        }

        /// <summary>
        /// Creates a parser that reads until the given exit (the end of the input).
        /// </summary>
        public ParameterHeaderParser(ExitMode exitMode)
        {
        }

        /// <summary>
        /// The entries of the text in order; a name may occur more than once.
        /// </summary>
        public IEnumerable<Entry> ProcessExpression(string strExpression)
        {
            if (string.IsNullOrEmpty(strExpression))
                yield break;

            using (StringReader reader = new StringReader(strExpression))
            {
                string strLine;
                while ((strLine = reader.ReadLine()) != null)
                {
                    string strTrimmed = strLine.Trim();
                    if (strTrimmed.Length == 0 || strTrimmed[0] == '[' || strTrimmed[0] == ';' || strTrimmed[0] == '#')
                        continue;

                    int intSeparator = strTrimmed.IndexOf('=');
                    if (intSeparator <= 0)
                        continue;

                    yield return new Entry
                    {
                        Name = strTrimmed.Substring(0, intSeparator).Trim(),
                        Value = strTrimmed.Substring(intSeparator + 1).Trim()
                    };
                }
            }
        }
    }
}
