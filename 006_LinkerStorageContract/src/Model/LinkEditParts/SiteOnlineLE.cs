/*
 * Holds the online-check data for the site of a link being edited. It keeps a back-reference to
 * its owning SiteLE and notifying properties for online state, URL, name, icon status and icon
 * path. The copy constructor moves another instance's values to a new owner without raising
 * notifications. Unlike LinkView, setting the icon status or path here works out no cache state.
 */
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Common;
namespace Linker.Storage.Contract.Model.LinkEditParts
{
    public class SiteOnlineLE : NotificationObject
    {
        private readonly SiteLE _linkSite;
        private OnlineState _onlineState;
        private string _strURL;
        private string _strName;
        private IconOnlineState _iconState;
        private string _strIconPath;
        /// <summary>
        /// The enum fields start at their first members, so IconStatus begins as Unknown; URL, Name
        /// and IconPath start null.
        /// </summary>
        internal SiteOnlineLE(SiteLE linkSite)
        {
            this._linkSite = linkSite;
        }
        /// <summary>
        /// Copies every stored field from siteCopy, with the owner taken from linkSite. No
        /// notifications are raised.
        /// </summary>
        internal SiteOnlineLE(SiteLE linkSite, SiteOnlineLE siteCopy)
        {
            this._linkSite = linkSite;
            this._onlineState = siteCopy._onlineState;
            this._strURL = siteCopy._strURL;
            this._strName = siteCopy._strName;
            this._iconState = siteCopy._iconState;
            this._strIconPath = siteCopy._strIconPath;
        }
        public SiteLE Site
        {
            get
            {
                return this._linkSite;
            }
        }
        public OnlineState OnlineStatus
        {
            get
            {
                return this._onlineState;
            }
            set
            {
                this.SetAndNotify(ref this._onlineState, value, "OnlineStatus");
            }
        }
        public string URL
        {
            get
            {
                return this._strURL;
            }
            set
            {
                this.SetAndNotify(ref this._strURL, value, "URL");
            }
        }
        public string Name
        {
            get
            {
                return this._strName;
            }
            set
            {
                this.SetAndNotify(ref this._strName, value, "Name");
            }
        }
        /// <summary>
        /// This is non-nullable, unlike LinkView.IconStatus, so "not checked yet" can only appear
        /// as a real value such as Unknown.
        /// </summary>
        public IconOnlineState IconStatus
        {
            get
            {
                return this._iconState;
            }
            set
            {
                this.SetAndNotify(ref this._iconState, value, "IconStatus");
            }
        }
        /// <summary>
        /// This is a plain notifying store: an empty path here does not change IconStatus.
        /// </summary>
        public string IconPath
        {
            get
            {
                return this._strIconPath;
            }
            set
            {
                this.SetAndNotify(ref this._strIconPath, value, "IconPath");
            }
        }
    }
}
