using System.Net;

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    /// <summary>
    /// Text helpers for writing HTML
    /// </summary>
    public static class HTMLText
    {
        /// <summary>
        /// Escapes text for use in HTML content or an attribute value
        /// </summary>
        public static string HtmlEncode(string strText)
        {
            return strText == null ? string.Empty : WebUtility.HtmlEncode(strText);
        }
    }
}
