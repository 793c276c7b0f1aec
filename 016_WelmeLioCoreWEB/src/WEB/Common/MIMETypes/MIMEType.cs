using System;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    /// <summary>
    /// A MIME type such as "text/html; charset=utf-8": main type, sub type and parameters
    /// </summary>
    public class MIMEType
    {
        #region Fields

        private readonly string _strMIMEType;
        private readonly string _strMainType;
        private readonly string _strSubType;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the type from its text form
        /// </summary>
        public MIMEType(string strMIMEType)
        {
            _strMIMEType = (strMIMEType ?? string.Empty).Trim();
            string strType = _strMIMEType;
            int intParams = strType.IndexOf(';');
            if (intParams >= 0)
            {
                strType = strType.Substring(0, intParams);
            }
            int intSlash = strType.IndexOf('/');
            _strMainType = ((intSlash < 0) ? strType : strType.Substring(0, intSlash)).Trim().ToLowerInvariant();
            _strSubType = ((intSlash < 0) ? string.Empty : strType.Substring(intSlash + 1)).Trim().ToLowerInvariant();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The main type, e.g. "text"
        /// </summary>
        public string MainType => _strMainType;

        /// <summary>
        /// The sub type, e.g. "html"
        /// </summary>
        public string SubType => _strSubType;

        #endregion

        #region Methods

        /// <summary>
        /// True for HTML and XHTML
        /// </summary>
        public bool IsHTML()
        {
            return (_strMainType == "text" && _strSubType == "html") || (_strMainType == "application" && _strSubType == "xhtml+xml");
        }

        /// <summary>
        /// True for images
        /// </summary>
        public bool IsImage()
        {
            return _strMainType == "image";
        }

        /// <summary>
        /// True for script (JavaScript, ECMAScript)
        /// </summary>
        public bool IsScript()
        {
            return (_strMainType == "text" || _strMainType == "application") &&
                   (_strSubType == "javascript" || _strSubType == "ecmascript" || _strSubType == "x-javascript");
        }

        /// <summary>
        /// True for content that is not text
        /// </summary>
        public bool IsBinary()
        {
            if (_strMainType == "text")
            {
                return false;
            }
            if (_strMainType == "application")
            {
                return !(_strSubType == "json" || _strSubType == "xml" || _strSubType == "javascript" ||
                         _strSubType.EndsWith("+xml", StringComparison.Ordinal) || _strSubType.EndsWith("+json", StringComparison.Ordinal));
            }
            return _strMainType.Length > 0;
        }

        /// <summary>
        /// The type as given
        /// </summary>
        public override string ToString()
        {
            return _strMIMEType;
        }

        #endregion
    }
}
