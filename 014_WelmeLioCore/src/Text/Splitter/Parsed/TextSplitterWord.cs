using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Splitter.Parsed
{
    /// <summary>
    /// Splits text into words, each with the single space that follows it, and yields null at
    /// each paragraph break (a blank line). Line breaks inside a paragraph count as spaces, so
    /// "one two\nthree\n\nfour" gives "one ", "two ", "three", null, "four".
    /// </summary>
    public class TextSplitterWord
    {
        /// <summary>
        /// The words and paragraph breaks of the text in order.
        /// </summary>
        public IEnumerable<string> Split(string strText)
        {
            if (string.IsNullOrEmpty(strText))
                yield break;

            StringBuilder sbWord = new StringBuilder();
            int intIndex = 0;
            int intLength = strText.Length;
            bool bAnyWord = false;

            while (intIndex < intLength)
            {
                // The word itself.
                sbWord.Length = 0;
                while (intIndex < intLength && !char.IsWhiteSpace(strText[intIndex]))
                    sbWord.Append(strText[intIndex++]);

                // The gap after it: count the line breaks to tell a paragraph break from a space.
                int intLineBreaks = 0;
                while (intIndex < intLength && char.IsWhiteSpace(strText[intIndex]))
                {
                    if (strText[intIndex] == '\n')
                        intLineBreaks++;
                    intIndex++;
                }

                bool bEnd = intIndex >= intLength;
                if (sbWord.Length > 0)
                {
                    bAnyWord = true;
                    yield return (intLineBreaks < 2 && !bEnd) ? sbWord.Append(' ').ToString() : sbWord.ToString();
                }
                if (intLineBreaks >= 2 && bAnyWord && !bEnd)
                    yield return null;
            }
        }
    }
}
