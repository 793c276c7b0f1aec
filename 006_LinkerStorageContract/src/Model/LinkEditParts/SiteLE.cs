/*
 * The site part of a link being edited. It keeps a back-reference to the owning LinkEdit. The site
 * ID and path are set only in the constructors, either taken from an ILinkID or copied from
 * another SiteLE, and the private setters keep them read-only to outside code. Description and
 * Rating raise change notifications. Description never returns null, and a rating of 0 is stored
 * as null.
 */
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;
namespace Linker.Storage.Contract.Model.LinkEditParts
{
    public class SiteLE : NotificationObject
    {
        private readonly LinkEdit _link;
        private long _lngID;
        private string _strPath;
        private string _strDescription;
        private int? _intRating;
        /// <summary>
        /// ID stays 0 and Path stays null until set through another constructor.
        /// </summary>
        internal SiteLE(LinkEdit link)
        {
            this._link = link;
        }
        /// <summary>
        /// Takes the site ID and path from linkUrl; description and rating start unset.
        /// </summary>
        internal SiteLE(LinkEdit link, ILinkID linkUrl)
        {
            this._link = link;
            this._lngID = linkUrl.SiteID;
            this._strPath = linkUrl.SitePath;
        }
        /// <summary>
        /// Copies all four stored values from siteCopy, while the owner comes from link. No
        /// notifications are raised.
        /// </summary>
        internal SiteLE(LinkEdit link, SiteLE siteCopy)
        {
            this._link = link;
            this._lngID = siteCopy._lngID;
            this._strPath = siteCopy._strPath;
            this._strDescription = siteCopy._strDescription;
            this._intRating = siteCopy._intRating;
        }
        public LinkEdit Link
        {
            get
            {
                return this._link;
            }
        }
        public long ID
        {
            get
            {
                return this._lngID;
            }
            private set
            {
                this._lngID = value;
            }
        }
        public string Path
        {
            get
            {
                return this._strPath;
            }
            private set
            {
                this._strPath = value;
            }
        }
        public string Description
        {
            get
            {
                // A null description reads as "", but the field keeps null until a value is set.
                if (this._strDescription != null)
                {
                    return this._strDescription;
                }
                return string.Empty;
            }
            set
            {
                this.SetAndNotify(ref this._strDescription, value, "Description");
            }
        }
        public int? Rating
        {
            get
            {
                return this._intRating;
            }
            set
            {
                // For example, 0 becomes null, 4 stays 4 and null stays null, as with
                // LinkView.Rating.
                value = ((value.GetValueOrDefault() != 0 || value == null) ? value : null);
                this.SetAndNotify(ref this._intRating, value, "Rating");
            }
        }
    }
}
