using System.Net;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Turns HTML text with character references (&amp;amp; &amp;#233; ...) into plain text
    /// </summary>
    public class HTMLTextDecoder
    {
        /// <summary>
        /// The decoded text; null stays null
        /// </summary>
        public string Decode(string strHTMLText)
        {
            return strHTMLText == null ? null : WebUtility.HtmlDecode(strHTMLText);
        }
    }
}
