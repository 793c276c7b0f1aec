using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    using System;

    /// <summary>
    /// Data holder for online page state.
    /// </summary>
    public class PageInfo
    {
        #region Fields

        /// <summary>
        /// Requested URL; ResponseUrl holds the address that answered and can differ from it.
        /// </summary>
        private readonly string _pageURL;

        private readonly string _responseURL;

        /// <summary>
        /// Created on first access, so a page without meta or link data allocates nothing.
        /// </summary>
        private NameValueStringBag _dictMetaData;

        private NameValueStringBag _dictLinkData;

        #endregion Fields

        #region Constructor/Destructor

        public PageInfo(string pageUrl, string responseUrl)
        {
            _pageURL = pageUrl;
            _responseURL = responseUrl;
        }

        #endregion Constructor/Destructor

        #region Public properties

        /// <summary>
        /// Gets the Web page URL.
        /// </summary>
        public string PageUrl
        {
            get { return _pageURL; }
        }

        /// <summary>
        /// Gets the response URL.
        /// </summary>
        public string ResponseUrl
        {
            get { return _responseURL; }
        }

        /// <summary>
        /// True if the HTMLHeadDetected
        /// </summary>
        public bool HeadDetected
        {
            get;
            set;
        }


        /// <summary>
        /// True if the HTMLBodyDetected
        /// </summary>
        public bool BodyDetected
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the site state.
        /// </summary>
        public Linker.Storage.Contract.Constant.OnlineState SiteStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the page status.
        /// </summary>
        public Linker.Storage.Contract.Constant.OnlineState PageStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the HTML Title value.
        /// </summary>
        public string PageName
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the HTML content type.
        /// </summary>
        public MIMEType ContentType
        {
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the page load time.
        /// </summary>
        public int? PageLoadTime
        {
            // Stays null for failed checks, since only a successful analysis sets it.
            get;
            set;
        }


        /// <summary>
        /// Gets or sets the date of the last check.
        /// </summary>
        public DateTime DateLastCheck
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the cleaned extracted HTML; it is empty when content was not requested and unset
        /// on failure.
        /// </summary>
        public string ContentHTML
        {
            get; 
            set;
        }

        public NameValueStringBag MetaData
        {
            // Never returns null; the first read creates an empty bag.
            get { return _dictMetaData ?? (_dictMetaData = new NameValueStringBag()); }
        }

        public NameValueStringBag LinkData
        {
            get { return _dictLinkData ?? (_dictLinkData = new NameValueStringBag()); }
        }
        #endregion Public properties
    }
}
