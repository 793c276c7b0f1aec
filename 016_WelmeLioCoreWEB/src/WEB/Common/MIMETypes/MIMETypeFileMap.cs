using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>
    /// MIME types of file extensions, for naming and typing downloaded resources
    /// </summary>
    public class MIMETypeFileMap
    {
        #region Fields

        private readonly Dictionary<string, MIMEType> _dictExtensions = new Dictionary<string, MIMEType>(StringComparer.OrdinalIgnoreCase)
        {
            { ".htm", new MIMEType("text/html") },
            { ".html", new MIMEType("text/html") },
            { ".xhtml", new MIMEType("application/xhtml+xml") },
            { ".txt", new MIMEType("text/plain") },
            { ".css", new MIMEType("text/css") },
            { ".js", new MIMEType("application/javascript") },
            { ".json", new MIMEType("application/json") },
            { ".xml", new MIMEType("application/xml") },
            { ".pdf", new MIMEType("application/pdf") },
            { ".zip", new MIMEType("application/zip") },
            { ".ico", new MIMEType("image/x-icon") },
            { ".png", new MIMEType("image/png") },
            { ".gif", new MIMEType("image/gif") },
            { ".jpg", new MIMEType("image/jpeg") },
            { ".jpeg", new MIMEType("image/jpeg") },
            { ".svg", new MIMEType("image/svg+xml") },
            { ".webp", new MIMEType("image/webp") }
        };

        #endregion

        #region Methods

        /// <summary>
        /// The MIME type of a file extension (with or without the dot), or null when unknown
        /// </summary>
        public MIMEType FromExtension(string strExtension)
        {
            if (string.IsNullOrEmpty(strExtension))
            {
                return null;
            }
            string strKey = strExtension.StartsWith(".") ? strExtension : "." + strExtension;
            return _dictExtensions.TryGetValue(strKey, out MIMEType mimeType) ? mimeType : null;
        }

        #endregion
    }
}
