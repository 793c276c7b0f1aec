/*
 * Holds one link as an editable whole: a SiteLE and a PageLE built from the same link ID, plus
 * online parts that exist only after EnsureOnline or UpdateOnline and until RemoveOnline. Each
 * part keeps a reference back to its owning LinkEdit, so cloning rebuilds every part around the
 * new instance. Equality and hashing use only the site and page IDs and match any ILinkIDEquate,
 * with the same hash formula as LinkURL.
 */
using System;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.LinkEditParts;
using WelmeLio.Core.Common;


namespace Linker.Storage.Contract.Model
{
	public class LinkEdit : NotificationObject,
		ICloneable,
		ILinkIDEquate
	{
		/// <summary>
		/// Thirty days, given as TimeSpan(days, hours, minutes, seconds).
		/// </summary>
		public static TimeSpan RecentWindow = new TimeSpan(30,0,0,0);
		
		/// <summary>
		/// The values LinkView.LinkState takes besides a link's age in days: Expired for a page that
		/// failed its check, New for one not checked yet.
		/// </summary>
		public enum LinkPropertyValue
		{
			Expired = -2,
			New = -1
		}
		
		private readonly SiteLE _linkSite;
		private readonly PageLE _linkPage;
		private SiteOnlineLE _linkSiteOnline;
		private PageOnlineLE _linkPageOnline;
		
		
		/// <summary>
		/// Parses the string through LinkURL, whose constructor throws FormatException when the URL
		/// cannot be parsed.
		/// </summary>
		public LinkEdit(string strURL)
			: this(new Linker.Storage.Contract.Structure.LinkURL(strURL))
		{ }
		
		public LinkEdit(ILinkID linkUrl)
		{
			_linkSite = new SiteLE(this, linkUrl);
			_linkPage = new PageLE(this, linkUrl);
		}
		
		/// <summary>
		/// The online copies are handed this clone's own Site and Page rather than the source's.
		/// </summary>
		private LinkEdit(LinkEdit linkEditCopy)
		{
			_linkSite = new SiteLE(this, linkEditCopy._linkSite);
			_linkPage = new PageLE(this, linkEditCopy._linkPage);
			
			_linkSiteOnline = (linkEditCopy._linkSiteOnline == null)
				? null
				: new SiteOnlineLE(_linkSite, linkEditCopy._linkSiteOnline);
			_linkPageOnline = (linkEditCopy._linkPageOnline == null)
				? null
				: new PageOnlineLE(_linkPage, linkEditCopy._linkPageOnline);
		}
		
		
		public string URL
		{
			get
			{
				return _linkSite.Path + _linkPage.Path;
			}
		}
		
		public string Title
		{
			get
			{
				// PageLE.Name never returns null, so a page with an empty name shows its full URL
				// instead.
				return (string.IsNullOrEmpty(_linkPage.Name))
					? URL : _linkPage.Name;
			}
		}
		
		public SiteLE Site
		{
			get => _linkSite;
		}
		
		public PageLE Page
		{
			get => _linkPage;
		}
		
		public SiteOnlineLE SiteOnline
		{
			get => _linkSiteOnline;
			
			private set => SetAndNotify(ref _linkSiteOnline, value);
		}
		
		public PageOnlineLE PageOnline
		{
			get => _linkPageOnline;
			
			private set => SetAndNotify(ref _linkPageOnline, value);
		}
		
		
		public bool HasOnline()
		{
			return (_linkSiteOnline != null)
				&& (_linkPageOnline != null);
		}
		
		/// <summary>
		/// Creates only the missing halves and leaves any existing online part and its data
		/// untouched.
		/// </summary>
		public void EnsureOnline()
		{
			if (_linkSiteOnline == null)
				SiteOnline = new SiteOnlineLE(_linkSite);
			if (_linkPageOnline == null)
				PageOnline = new PageOnlineLE(_linkPage);
		}
		
		public void RemoveOnline()
		{
			SiteOnline = null;
			PageOnline = null;
		}
		
		/// <summary>
		/// A null source, or a null part on it, clears the matching part here. Otherwise the part
		/// is copied and attached to this link's own Site or Page.
		/// </summary>
		public void UpdateOnline(LinkEdit linkEditSource)
		{
			if (linkEditSource?.SiteOnline == null)
				SiteOnline = null;
			else
				SiteOnline = new SiteOnlineLE(Site, linkEditSource.SiteOnline);
			
			if (linkEditSource?.PageOnline == null)
				PageOnline = null;
			else
				PageOnline = new PageOnlineLE(Page, linkEditSource.PageOnline);
		}
		
		public bool Equals(ILinkIDEquate other)
		{
			return _linkSite.ID == other.SiteID
				&& _linkPage.ID == other.PageID;
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			
			return obj is ILinkIDEquate objLinkID
				? Equals(objLinkID)
				: false;
		}
		
		public override int GetHashCode()
		{
			// Multiplying by 397 before the XOR makes swapped site and page hashes unlikely to
			// collide, and unchecked lets the product wrap.
			unchecked
			{
				return (_linkSite.ID.GetHashCode() * 397)
					^ _linkPage.ID.GetHashCode();
			}
		}
		
		public object Clone()
		{
			return new LinkEdit(this);
		}
		
		public bool HasPossibleIcon()
		{
			if (_linkSiteOnline == null)
				return false;
			
			// A Missing or Invalid icon state rules an icon out, and any other state still needs a
			// non-empty IconPath.
			switch (_linkSiteOnline.IconStatus)
			{
				case IconOnlineState.Missing:
				case IconOnlineState.Invalid:
					return false;
			}
			
			return !string.IsNullOrEmpty(_linkSiteOnline.IconPath);
		}
		
		
		/// <summary>
		/// These explicit members expose the parts' IDs and paths, for example to LinkURL's ILinkID
		/// copy constructor.
		/// </summary>
		long ISiteID.SiteID => _linkSite.ID;
		
		string ISiteID.SitePath => _linkSite.Path;
		
		long ILinkID.PageID => _linkPage.ID;
		
		string ILinkID.PagePath => _linkPage.Path;
	}
}
