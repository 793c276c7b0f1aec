/*
 * Holds the result of an online check for the page of a link being edited. It keeps a
 * back-reference to its owning PageLE, set at construction, plus notifying properties for the
 * online state, path, name, description, MIME content type, load time and last-check date. The
 * copy constructor lets a new owner take over another instance's values field by field without
 * raising notifications. UpgradeOnlineStatus only ever moves the state to a higher enum value.
 */
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using System;
namespace Linker.Storage.Contract.Model.LinkEditParts
{
    public class PageOnlineLE : NotificationObject
    {
        private readonly PageLE _linkPage;
        private OnlineState _onlineState;
        private string _strPath;
        private string _strName;
        private string _strMIMEType;
        private MIMEType _contentMimeType;
        private long? _lngLoadTime;
        private DateTime? _dtLastCheck;
        /// <summary>
        /// Every value starts at its default: the first-valued OnlineState and null for the
        /// strings, type, load time and date.
        /// </summary>
        internal PageOnlineLE(PageLE linkPage)
        {
            this._linkPage = linkPage;
        }
        /// <summary>
        /// Copies every stored field from pageCopy, but the owner comes from linkPage. No
        /// notifications are raised.
        /// </summary>
        internal PageOnlineLE(PageLE linkPage, PageOnlineLE pageCopy)
        {
            this._linkPage = linkPage;
            this._onlineState = pageCopy._onlineState;
            this._strPath = pageCopy._strPath;
            this._strName = pageCopy._strName;
            this._strMIMEType = pageCopy._strMIMEType;
            this._contentMimeType = pageCopy._contentMimeType;
            this._lngLoadTime = pageCopy._lngLoadTime;
            this._dtLastCheck = pageCopy._dtLastCheck;
        }
        public PageLE Page
        {
            get
            {
                return this._linkPage;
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
        public string Path
        {
            get
            {
                return this._strPath;
            }
            set
            {
                this.SetAndNotify(ref this._strPath, value, "Path");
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
        /// Reads and writes the _strMIMEType field under the "Description" notification name.
        /// </summary>
        public string Description
        {
            get
            {
                return this._strMIMEType;
            }
            set
            {
                this.SetAndNotify(ref this._strMIMEType, value, "Description");
            }
        }
        public MIMEType ContentType
        {
            get
            {
                return this._contentMimeType;
            }
            set
            {
                this.SetAndNotify(ref this._contentMimeType, value, "ContentType");
            }
        }
        public long? LoadTime
        {
            get
            {
                return this._lngLoadTime;
            }
            set
            {
                this.SetAndNotify(ref this._lngLoadTime, value, "LoadTime");
            }
        }
        public DateTime? DateLastCheck
        {
            get
            {
                return this._dtLastCheck;
            }
            set
            {
                this.SetAndNotify(ref this._dtLastCheck, value, "DateLastCheck");
            }
        }
        /// <summary>
        /// Compares by OnlineState's numeric order. An equal or lower state returns false and
        /// changes nothing. A higher state is written straight to the field, OnlineStatus is
        /// announced, and the method returns true.
        /// </summary>
        public bool UpgradeOnlineStatus(OnlineState onlineState)
        {
            if (onlineState <= this._onlineState)
            {
                return false;
            }
            this._onlineState = onlineState;
            base.RaisePropertyChanged("OnlineStatus");
            return true;
        }
    }
}
