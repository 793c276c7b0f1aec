using System;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Helpers for building and checking URLs
    /// </summary>
    public static class URLHelper
    {
        #region Encoding

        /// <summary>
        /// Encodes a value so that it can stand in a URL path or query
        /// </summary>
        public static string UrlEncode(string value) =>
            value == null ? null : Uri.EscapeDataString(value);

        #endregion
    }
}
