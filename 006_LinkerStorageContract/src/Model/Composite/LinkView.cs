/*
 * A view model for one link in a list. Its identity comes from a LinkURL built in each
 * constructor. Beside that it keeps editable metadata: name, description, rating, tags, folders,
 * dates, and page and icon status. Each stored-field setter except RatingView and IconCacheStatus
 * bumps a private change counter when SetAndNotify reports a change. UpdateFrom compares that
 * counter before and after copying another view to tell whether anything changed. Setting Created
 * or PageStatus clears the cached LinkState, and setting IconStatus or IconPath recomputes
 * IconCacheStatus. DisplayName, SiteName, TagNames, Age, HaveTags and HaveFolders are worked out
 * on each read.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.WEB.Location;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace Linker.Storage.Contract.Model.Composite
{
    public class LinkView : NotificationObject, IListItem<long>, IIdenifiable<long>, INotifyPropertyChanged, ILinkID, ISiteID
    {
        private readonly LinkURL _linkUrl;
        private string _strName;
        private string _strDescription;
        private bool _bHasNote;
        private bool _bHasContent;
        /// <summary>
        /// Stored Rating; setters turn 0 into null, so null is the only "no rating" value.
        /// </summary>
        private int? _intRating;
        /// <summary>
        /// Override that RatingView shows instead of the rating while it is non-null. Setting
        /// Rating clears it whenever the two differ.
        /// </summary>
        private int? _intRatingView;
        /// <summary>
        /// Created lazily by the Tags getter. HaveTags reads this field directly and is false both
        /// when it is null and when it is empty.
        /// </summary>
        private List<Tag> _listTags;
        private List<LinkViewFolder> _listFolders;
        private DateTime? _dtExpires;
        private DateTime? _dtLastClick;
        private DateTime _dtCreated;
        private DateTime _dtModified;
        private OnlineState? _pageStatus;
        private IconOnlineState? _iconState;
        private string _strIconPath;
        private DateTime? _dtLastCheck;
        /// <summary>
        /// Cache for LinkState; null means "recompute on next read", and StateChanged sets it to
        /// null.
        /// </summary>
        private int? _intLinkState;
        private IconCacheState _iconCacheState;
        /// <summary>
        /// Counts changes reported by the setters and is never reset; only a difference between two
        /// readings matters, as in UpdateFrom.
        /// </summary>
        private int _intChangeCount;
        public LinkURL LinkUrl
        {
            get
            {
                return this._linkUrl;
            }
        }
        public string URL
        {
            get
            {
                return this._linkUrl.URL;
            }
        }
        /// <summary>
        /// The list item ID is the page ID, so it matches PageID.
        /// </summary>
        public long ID
        {
            get
            {
                return this._linkUrl.PageID;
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
        /// <summary>
        /// Builds a Url from SitePath, passing "http" as the second argument, on every read.
        /// Returns its Domain() when the Url reports itself absolute; otherwise returns SitePath
        /// unchanged.
        /// </summary>
        public string SiteName
        {
            get
            {
                Url url = new Url(this._linkUrl.SitePath, "http");
                if (url.IsAbsolute(false))
                {
                    return url.Domain();
                }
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
        /// Returns the raw stored name, which may be null or empty. DisplayName adds the URL
        /// fallback, which is why a change also announces DisplayName.
        /// </summary>
        public string Name
        {
            get
            {
                return this._strName;
            }
            set
            {
                if (this.SetAndNotify(ref this._strName, value, "Name"))
                {
                    this._intChangeCount++;
                    base.RaisePropertyChanged("DisplayName");
                }
            }
        }
        public string Description
        {
            get
            {
                return this._strDescription;
            }
            set
            {
                if (this.SetAndNotify(ref this._strDescription, value, "Description"))
                {
                    this._intChangeCount++;
                }
            }
        }
        public bool HasNote
        {
            get
            {
                return this._bHasNote;
            }
            set
            {
                if (this.SetAndNotify(ref this._bHasNote, value, "HasNote"))
                {
                    this._intChangeCount++;
                }
            }
        }
        public bool HasContent
        {
            get
            {
                return this._bHasContent;
            }
            set
            {
                if (this.SetAndNotify(ref this._bHasContent, value, "HasContent"))
                {
                    this._intChangeCount++;
                }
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
                // For example, 0 becomes null, 3 stays 3 and null stays null.
                value = ((value.GetValueOrDefault() != 0 || value == null) ? value : null);
                if (this.SetAndNotify(ref this._intRating, value, "Rating"))
                {
                    this._intChangeCount++;
                }
                // This runs even when Rating itself did not change. With no override and a rating
                // of 3, the override is null and the rating is 3, so the two differ. RatingView is
                // then announced again so bindings re-read the fallback. An override equal to the
                // new rating is kept.
                int? intRatingView = this._intRatingView;
                int? intRating = this._intRating;
                if (!(intRatingView.GetValueOrDefault() == intRating.GetValueOrDefault() && intRatingView != null == (intRating != null)))
                {
                    this._intRatingView = null;
                    base.RaisePropertyChanged("RatingView");
                }
            }
        }
        /// <summary>
        /// Shows the override when one is set, otherwise the stored rating. The setter turns 0 into
        /// null. It doesn't bump the change counter, so UpdateFrom never reports an override as a
        /// change.
        /// </summary>
        public int? RatingView
        {
            get
            {
                if (!this._intRatingView.HasValue)
                {
                    return this._intRating;
                }
                return this._intRatingView;
            }
            set
            {
                value = ((value.GetValueOrDefault() != 0 || value == null) ? value : null);
                this.SetAndNotify(ref this._intRatingView, value, "RatingView");
            }
        }
        /// <summary>
        /// This is notified only when Tags is assigned. Adding items to the list that Tags returns
        /// raises neither HaveTags nor Tags.
        /// </summary>
        public bool HaveTags
        {
            get
            {
                return this._listTags?.Count > 0;
            }
        }
        public List<Tag> Tags
        {
            get
            {
                // Creating the list on first read lets callers add tags without a null check, but
                // those additions bypass notification and the change counter.
                return this._listTags ?? (this._listTags = new List<Tag>());
            }
            set
            {
                if (this.SetAndNotify(ref this._listTags, value, "Tags"))
                {
                    this._intChangeCount++;
                    base.RaisePropertyChanged("HaveTags");
                }
            }
        }
        /// <summary>
        /// Like HaveTags, this is notified only on assignment of Folders, not on changes to the
        /// list's contents.
        /// </summary>
        public bool HaveFolders
        {
            get
            {
                return this._listFolders?.Count > 0;
            }
        }
        public List<LinkViewFolder> Folders
        {
            get
            {
                return this._listFolders ?? (this._listFolders = new List<LinkViewFolder>());
            }
            set
            {
                if (this.SetAndNotify(ref this._listFolders, value, "Folders"))
                {
                    this._intChangeCount++;
                    base.RaisePropertyChanged("HaveFolders");
                }
            }
        }
        public DateTime? Expires
        {
            get
            {
                return this._dtExpires;
            }
            set
            {
                if (this.SetAndNotify(ref this._dtExpires, value, "Expires"))
                {
                    this._intChangeCount++;
                }
            }
        }
        public DateTime? LastClick
        {
            get
            {
                return this._dtLastClick;
            }
            set
            {
                if (this.SetAndNotify(ref this._dtLastClick, value, "LastClick"))
                {
                    this._intChangeCount++;
                }
            }
        }
        /// <summary>
        /// Age and LinkState are derived from Created, so a real change clears the LinkState cache
        /// through StateChanged.
        /// </summary>
        public DateTime Created
        {
            get
            {
                return this._dtCreated;
            }
            set
            {
                if (this.SetAndNotify(ref this._dtCreated, value, "Created"))
                {
                    this._intChangeCount++;
                    this.StateChanged();
                }
            }
        }
        public DateTime Modified
        {
            get
            {
                return this._dtModified;
            }
            set
            {
                if (this.SetAndNotify(ref this._dtModified, value, "Modified"))
                {
                    this._intChangeCount++;
                }
            }
        }
        /// <summary>
        /// LinkState is chosen from PageStatus, so a real change clears its cache and announces Age
        /// and LinkState again.
        /// </summary>
        public OnlineState? PageStatus
        {
            get
            {
                return this._pageStatus;
            }
            set
            {
                if (this.SetAndNotify(ref this._pageStatus, value, "PageStatus"))
                {
                    this._intChangeCount++;
                    this.StateChanged();
                }
            }
        }
        public IconOnlineState? IconStatus
        {
            get
            {
                return this._iconState;
            }
            set
            {
                // The new value is stored before UpdateCacheStatus runs, so the recomputed cache
                // state sees it.
                if (this.SetAndNotify(ref this._iconState, value, "IconStatus"))
                {
                    this._intChangeCount++;
                    this.UpdateCacheStatus();
                }
            }
        }
        public string IconPath
        {
            get
            {
                return this._strIconPath;
            }
            set
            {
                // An empty or null path forces IconCacheStatus to NotAvailable through
                // UpdateCacheStatus, whatever IconStatus is.
                if (this.SetAndNotify(ref this._strIconPath, value, "IconPath"))
                {
                    this._intChangeCount++;
                    this.UpdateCacheStatus();
                }
            }
        }
        public DateTime? LastCheck
        {
            get
            {
                return this._dtLastCheck;
            }
            set
            {
                if (this.SetAndNotify(ref this._dtLastCheck, value, "LastCheck"))
                {
                    this._intChangeCount++;
                }
            }
        }
        /// <summary>
        /// Falls back to URL when the name is null or empty; ToString returns this value.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(this._strName))
                {
                    return this.URL;
                }
                return this._strName;
            }
        }
        public string TagNames
        {
            get
            {
                // Reading Tags creates the list if it is missing. With no tags the result is "".
                return string.Join(", ", from t in this.Tags
                                         select t.Name);
            }
        }
        public int Age
        {
            get
            {
                // Counts whole days since Created in local time, cut toward zero; for example, a
                // link created 36 hours ago gives 1.
                return (int)(DateTime.Now - this._dtCreated).TotalDays;
            }
        }
        /// <summary>
        /// Cached sort key: -2 for Error, TimeOut, Missing or Offline, the age in days for Valid or
        /// Online (what the link check writes), and -1
        /// otherwise, including an unknown status. The cache is cleared only by Created and
        /// PageStatus changes, so a cached Valid age does not advance with the clock.
        /// </summary>
        public int LinkState
        {
            get
            {
                if (!this._intLinkState.HasValue)
                {
                    switch (this.PageStatus)
                    {
                        case OnlineState.Error:
                        case OnlineState.TimeOut:
                        case OnlineState.Missing:
                        case OnlineState.Offline:
                            this._intLinkState = -2;
                            break;
                        case OnlineState.Valid:
                        case OnlineState.Online:
                            this._intLinkState = this.Age;
                            break;
                        default:
                            this._intLinkState = -1;
                            break;
                    }
                }
                return this._intLinkState.Value;
            }
        }
        /// <summary>
        /// Set by UpdateCacheStatus as well as from outside. It doesn't bump the change counter, so
        /// UpdateFrom never reports it as a change.
        /// </summary>
        public IconCacheState IconCacheStatus
        {
            get
            {
                return this._iconCacheState;
            }
            set
            {
                this.SetAndNotify(ref this._iconCacheState, value, "IconCacheStatus");
            }
        }
        internal int ChangeCount
        {
            get
            {
                return this._intChangeCount;
            }
        }
        /// <summary>
        /// The name starts null, so DisplayName shows the URL until a name is set.
        /// </summary>
        public LinkView(ILinkID linkId)
        {
            this._linkUrl = new LinkURL(linkId);
        }
        /// <summary>
        /// Wraps the string in a LinkURL, then goes through the (LinkURL, string) constructor,
        /// which builds another LinkURL from it.
        /// </summary>
        public LinkView(string strURL) : this(new LinkURL(strURL), string.Empty)
        {
        }
        public LinkView(LinkURL linkUrl) : this(linkUrl, string.Empty)
        {
        }
        /// <summary>
        /// The name goes straight into the field, so nothing is notified and the change counter
        /// stays 0. An empty name leaves the field null.
        /// </summary>
        public LinkView(LinkURL linkUrl, string strName)
        {
            this._linkUrl = new LinkURL(linkUrl);
            if (!string.IsNullOrEmpty(strName))
            {
                this._strName = strName;
            }
        }
        /// <summary>
        /// Copies through the public setters so that each real change notifies and bumps the
        /// counter. Returns true if at least one setter reported a change. Identity, Created,
        /// Modified, RatingView and IconCacheStatus are not copied, though the Rating setter may
        /// clear the override. Tags and Folders are given the other view's list instances, so
        /// afterwards both views share those lists.
        /// </summary>
        public bool UpdateFrom(LinkView linkView)
        {
            int intChangeCount = this._intChangeCount;
            this.Name = linkView.Name;
            this.Description = linkView.Description;
            this.HasNote = linkView.HasNote;
            this.HasContent = linkView.HasContent;
            this.Rating = linkView.Rating;
            this.Tags = linkView.Tags;
            this.Folders = linkView.Folders;
            this.Expires = linkView.Expires;
            this.LastClick = linkView.LastClick;
            this.PageStatus = linkView.PageStatus;
            this.IconStatus = linkView.IconStatus;
            this.IconPath = linkView.IconPath;
            this.LastCheck = linkView.LastCheck;
            return intChangeCount != this._intChangeCount;
        }
        /// <summary>
        /// True while an icon path exists and the cache state is anything except NotAvailable or
        /// DownloadPending, so Check, Unknown and FetchFailed all allow another fetch.
        /// </summary>
        public bool ShouldTryFetchIcon()
        {
            return !string.IsNullOrEmpty(this._strIconPath) && this._iconCacheState != IconCacheState.NotAvailable && this._iconCacheState != IconCacheState.DownloadPending;
        }
        public override string ToString()
        {
            return this.DisplayName;
        }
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
        /// <summary>
        /// Clearing the cache makes the next LinkState read choose again from the current
        /// PageStatus and Created.
        /// </summary>
        private void StateChanged()
        {
            this._intLinkState = null;
            base.RaisePropertyChanged("Age");
            base.RaisePropertyChanged("LinkState");
        }
        /// <summary>
        /// An empty path gives NotAvailable whatever the status is. A null status leaves the cache
        /// state unchanged. Unknown or Available gives Check, and Invalid or Missing gives
        /// NotAvailable. Every other status, for example Broken, keeps the previous cache state.
        /// </summary>
        private void UpdateCacheStatus()
        {
            if (string.IsNullOrEmpty(this._strIconPath))
            {
                this.IconCacheStatus = IconCacheState.NotAvailable;
                return;
            }
            IconOnlineState? iconState = this._iconState;
            if (!iconState.HasValue)
            {
                return;
            }
            switch (iconState.GetValueOrDefault())
            {
                case IconOnlineState.Unknown:
                case IconOnlineState.Available:
                    this.IconCacheStatus = IconCacheState.Check;
                    return;
                case IconOnlineState.Invalid:
                case IconOnlineState.Missing:
                    this.IconCacheStatus = IconCacheState.NotAvailable;
                    return;
                default:
                    return;
            }
        }
    }
}
