/*
 * Holds a link's fetched page content, as HTML and text, together with the link's identity. The
 * URL, site and page IDs and paths are read through a LinkURL built once in the constructor and
 * held in a readonly field. Name, ContentHTML and ContentText raise change notifications through
 * SetAndNotify. The online site and page paths are plain settable fields without notification, and
 * OnlineURL joins them. Equality and hashing go to the LinkURL, so changing the name or content
 * never changes how an instance compares.
 */
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Common;
using System;
using System.ComponentModel;
namespace Linker.Storage.Contract.Model.Composite
{
    public class LinkContent : NotificationObject, IEquatable<ILinkIDEquate>, INotifyPropertyChanged, ILinkIDEquate, ILinkID, ISiteID
    {
        private readonly LinkURL _linkUrl;
        private string _strOnlineSitePath;
        private string _strOnlinePagePath;
        private string _strName;
        private string _strContentHTML;
        private string _strContentText;
        public string URL
        {
            get
            {
                return this._linkUrl.URL;
            }
        }
        public long SiteID
        {
            get
            {
                return this._linkUrl.SiteID;
            }
        }
        public string SitePath
        {
            get
            {
                return this._linkUrl.SitePath;
            }
        }
        public long PageID
        {
            get
            {
                return this._linkUrl.PageID;
            }
        }
        public string PagePath
        {
            get
            {
                return this._linkUrl.PagePath;
            }
        }
        /// <summary>
        /// Joins the two parts with no separator added. A null part becomes empty in string
        /// concatenation, so with both parts unset the result is "".
        /// </summary>
        public string OnlineURL
        {
            get
            {
                return this._strOnlineSitePath + this._strOnlinePagePath;
            }
        }
        /// <summary>
        /// The setter assigns the field directly: neither this property nor OnlineURL raises
        /// PropertyChanged.
        /// </summary>
        public string OnlineSitePath
        {
            get
            {
                return this._strOnlineSitePath;
            }
            set
            {
                this._strOnlineSitePath = value;
            }
        }
        public string OnlinePagePath
        {
            get
            {
                return this._strOnlinePagePath;
            }
            set
            {
                this._strOnlinePagePath = value;
            }
        }
        /// <summary>
        /// Falls back to URL when the stored name is null or empty; the field itself keeps whatever
        /// was set.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._strName))
                {
                    return this.URL;
                }
                return this._strName;
            }
            set
            {
                this.SetAndNotify(ref this._strName, value, "Name");
            }
        }
        public string ContentHTML
        {
            get
            {
                return this._strContentHTML;
            }
            set
            {
                this.SetAndNotify(ref this._strContentHTML, value, "ContentHTML");
            }
        }
        public string ContentText
        {
            get
            {
                return this._strContentText;
            }
            set
            {
                this.SetAndNotify(ref this._strContentText, value, "ContentText");
            }
        }
        public LinkContent(ILinkID linkId)
        {
            this._linkUrl = new LinkURL(linkId);
        }
        /// <summary>
        /// Only the HTML counts, so an instance with ContentText but empty ContentHTML reports
        /// false.
        /// </summary>
        public bool HasContent()
        {
            return !string.IsNullOrEmpty(this._strContentHTML);
        }
        /// <summary>
        /// Both Equals overloads and GetHashCode pass straight to the LinkURL, so results in sets
        /// and dictionaries follow its rules, not Name or content.
        /// </summary>
        public bool Equals(ILinkIDEquate other)
        {
            return this._linkUrl.Equals(other);
        }
        public override bool Equals(object obj)
        {
            return this._linkUrl.Equals(obj);
        }
        public override int GetHashCode()
        {
            return this._linkUrl.GetHashCode();
        }
    }
}
