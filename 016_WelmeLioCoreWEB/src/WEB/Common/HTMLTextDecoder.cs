using System.Net;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Turns HTML text with character references (&amp;amp; &amp;#233; ...) into plain text
    /// </summary>
    public class HTMLTextDecoder
    {
        /// <summary>
        /// The decoded text as HTML shows it: runs of white space (line breaks, indents between
        /// tags) become one space, none at the ends; null stays null
        /// </summary>
        public string Decode(string strHTMLText)
        {
            return strHTMLText == null ? null : WebUtility.HtmlDecode(Regex.Replace(strHTMLText, @"[ \t\r\n\f]+", " ").Trim());
        }
    }
}
