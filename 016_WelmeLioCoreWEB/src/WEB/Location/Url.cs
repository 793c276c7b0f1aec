using System;

namespace WelmeLio.Core.WEB.Location
{
    /// <summary>
    /// A URL as typed or found: parsed as absolute when it has a scheme or starts with a host name
    /// (then read with the default scheme), else kept as relative text
    /// </summary>
    public class Url
    {
        #region Fields

        private readonly string _strURL;
        private readonly Uri _uri;

        #endregion

        #region Constructors

        /// <summary>
        /// Parses strURL; a URL without scheme that starts with a host is read with strDefaultScheme
        /// </summary>
        public Url(string strURL, string strDefaultScheme)
        {
            _strURL = (strURL ?? string.Empty).Trim();
            _uri = Parse(_strURL, strDefaultScheme);
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when no text was given
        /// </summary>
        public bool IsEmpty()
        {
            return _strURL.Length == 0;
        }

        /// <summary>
        /// True when the URL is absolute; bStrict asks in addition for a web scheme (http, https, ftp)
        /// </summary>
        public bool IsAbsolute(bool bStrict)
        {
            if (_uri == null)
            {
                return false;
            }
            if (bStrict)
            {
                return _uri.Scheme == Uri.UriSchemeHttp || _uri.Scheme == Uri.UriSchemeHttps || _uri.Scheme == Uri.UriSchemeFtp;
            }
            return true;
        }

        /// <summary>
        /// The host name, empty when relative
        /// </summary>
        public string Domain()
        {
            return (_uri == null) ? string.Empty : _uri.Host;
        }

        /// <summary>
        /// Scheme and authority, e.g. "http://example.com" or "http://example.com:8080"; empty when relative
        /// </summary>
        public string SchemaAndDomain()
        {
            return (_uri == null) ? string.Empty : _uri.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// Path, query and fragment, e.g. "/a/b?c=d"; the text itself when relative
        /// </summary>
        public string PathAndQuery()
        {
            return (_uri == null) ? _strURL : _uri.PathAndQuery + _uri.Fragment;
        }

        /// <summary>
        /// Host and unescaped path, e.g. "example.com/a/b.html"; the text itself when relative
        /// </summary>
        public string HostAndPath()
        {
            return (_uri == null) ? _strURL : _uri.Host + Uri.UnescapeDataString(_uri.AbsolutePath);
        }

        /// <summary>
        /// The normalised absolute URL, or the text itself when relative
        /// </summary>
        public override string ToString()
        {
            return (_uri == null) ? _strURL : _uri.AbsoluteUri;
        }

        private static Uri Parse(string strURL, string strDefaultScheme)
        {
            if (strURL.Length == 0 || strURL.StartsWith("/") || strURL.StartsWith("\\") || strURL.StartsWith("."))
            {
                return null;
            }
            int intScheme = strURL.IndexOf("://", StringComparison.Ordinal);
            Uri uri;
            if (intScheme > 0)
            {
                return Uri.TryCreate(strURL, UriKind.Absolute, out uri) ? uri : null;
            }
            // A host name before the first slash (with a dot or a port, or "localhost") is read with
            // the default scheme
            int intEnd = strURL.IndexOfAny(new[] { '/', '?', '#' });
            string strHost = (intEnd < 0) ? strURL : strURL.Substring(0, intEnd);
            bool bHost = strHost.Length > 0 && strHost.IndexOf(' ') < 0 &&
                (strHost.Contains('.') || strHost.StartsWith("localhost", StringComparison.OrdinalIgnoreCase));
            if (bHost && !string.IsNullOrEmpty(strDefaultScheme))
            {
                return Uri.TryCreate(strDefaultScheme + "://" + strURL, UriKind.Absolute, out uri) ? uri : null;
            }
            // Other schemes without "//", e.g. "mailto:" or a drive letter path
            if (strURL.IndexOf(':') > 1 && Uri.TryCreate(strURL, UriKind.Absolute, out uri))
            {
                return uri;
            }
            return null;
        }

        #endregion
    }
}
