using System;

namespace WelmeLio.Core.WEB.Common
{
    /// <summary>
    /// Helpers for building and checking URLs
    /// </summary>
    public static class URLHelper
    {
        #region Fields

        private static readonly string[] _astrWebSchemes = { Uri.UriSchemeHttp, Uri.UriSchemeHttps, Uri.UriSchemeFtp };

        #endregion

        #region Encoding

        /// <summary>
        /// Encodes a value so that it can stand in a URL path or query
        /// </summary>
        public static string UrlEncode(string value) =>
            value == null ? null : Uri.EscapeDataString(value);

        #endregion

        #region Validation

        /// <summary>
        /// True for an absolute web address (http, https or ftp) with a host
        /// </summary>
        public static bool IsValidURL(string strURL)
        {
            if (string.IsNullOrWhiteSpace(strURL))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(strURL.Trim(), UriKind.Absolute, out uri))
            {
                return false;
            }
            return IsWebScheme(uri.Scheme) && !string.IsNullOrEmpty(uri.Host);
        }

        /// <summary>
        /// Link filter: true keeps a link to a resource, false drops script, mail, data and other
        /// special links and links to a place inside the same page
        /// </summary>
        public static bool FilterSpecialLink(string strURL)
        {
            return !IsSpecialOrInternalLink(strURL);
        }

        /// <summary>
        /// True for a link that leads to no web resource of its own: an anchor inside the current
        /// page, a scheme other than http, https or ftp (javascript, mailto, data, about ...)
        /// </summary>
        public static bool IsSpecialOrInternalLink(string strURL)
        {
            if (string.IsNullOrWhiteSpace(strURL))
            {
                return true;
            }
            string strTrim = strURL.Trim();
            if (IsInternalLink(strTrim))
            {
                return true;
            }
            string strScheme = GetScheme(strTrim);
            return strScheme != null && !IsWebScheme(strScheme);
        }

        /// <summary>
        /// True for a link to a place in the shown page itself: a bare fragment, or a fragment of
        /// the blank page that a document written into a browser control is shown as
        /// </summary>
        public static bool IsInternalLink(string strURL)
        {
            if (string.IsNullOrWhiteSpace(strURL))
            {
                return false;
            }
            string strTrim = strURL.Trim();
            return strTrim.StartsWith("#", StringComparison.Ordinal)
                || strTrim.StartsWith("about:blank#", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Building

        /// <summary>
        /// Tidies an address typed or pasted by a user: trims blanks, quotes and angle brackets and
        /// puts http:// in front of an address that has no scheme
        /// </summary>
        public static string CleanURL(string strURL)
        {
            if (strURL == null)
            {
                return null;
            }
            string strClean = strURL.Trim().Trim('"', '\'', '<', '>').Trim();
            if (strClean.Length == 0)
            {
                return strClean;
            }
            if (strClean.StartsWith("//", StringComparison.Ordinal))
            {
                return Uri.UriSchemeHttp + ":" + strClean;
            }
            if (GetScheme(strClean) == null)
            {
                return Uri.UriSchemeHttp + Uri.SchemeDelimiter + strClean;
            }
            return strClean;
        }

        /// <summary>
        /// Resolves a resource reference (relative, root-relative, protocol-relative or absolute)
        /// against the address of the page it was found in. A protocol-relative reference takes
        /// the scheme of the page when bUseHostSchemeIfOpen is set, else http. Special links and
        /// references that cannot be resolved are handed back trimmed.
        /// </summary>
        public static string MakeFullResourceURL(string strBaseURL, string strResource, bool bUseHostSchemeIfOpen)
        {
            if (strResource == null)
            {
                return null;
            }
            string strTrim = strResource.Trim();
            Uri uriBase;
            bool bHaveBase = Uri.TryCreate(strBaseURL?.Trim() ?? string.Empty, UriKind.Absolute, out uriBase);

            if (strTrim.StartsWith("//", StringComparison.Ordinal))
            {
                string strScheme = bUseHostSchemeIfOpen && bHaveBase && IsWebScheme(uriBase.Scheme) ? uriBase.Scheme : Uri.UriSchemeHttp;
                return strScheme + ":" + strTrim;
            }
            if (GetScheme(strTrim) != null)
            {
                return strTrim;
            }
            Uri uriFull;
            if (bHaveBase && Uri.TryCreate(uriBase, strTrim, out uriFull))
            {
                return uriFull.AbsoluteUri;
            }
            return strTrim;
        }

        #endregion

        #region Implementation

        private static bool IsWebScheme(string strScheme)
        {
            return Array.Exists(_astrWebSchemes, s => string.Equals(s, strScheme, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The scheme of an address ("http", "mailto" ...), or null when the text has none
        /// </summary>
        private static string GetScheme(string strURL)
        {
            int iColon = strURL.IndexOf(':');
            if (iColon < 1)
            {
                return null;
            }
            if (!char.IsLetter(strURL[0]))
            {
                return null;
            }
            for (int i = 1; i < iColon; i++)
            {
                char ch = strURL[i];
                if (!(char.IsLetterOrDigit(ch) || ch == '+' || ch == '-' || ch == '.'))
                {
                    return null;
                }
            }
            string strScheme = strURL.Substring(0, iColon);
            // "host:8080/path" has a port, not a scheme
            if (iColon + 1 < strURL.Length && char.IsDigit(strURL[iColon + 1]) && strScheme.Contains("."))
            {
                return null;
            }
            return strScheme;
        }

        #endregion
    }
}
