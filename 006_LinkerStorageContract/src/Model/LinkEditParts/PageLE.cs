/*
 * Holds the page half of a LinkEdit. Its ID and path are fixed at construction, while the editable
 * details (name, description, rating, expiry and last click) are stored through SetAndNotify. The
 * owner reference passed in by LinkEdit lets code reach the whole link from a page.
 */
using System;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;


namespace Linker.Storage.Contract.Model.LinkEditParts
{
    public class PageLE : NotificationObject
    {
		private readonly LinkEdit _link;
		private long _lngID;
		private string _strPath;
		
		private string _strName;
		private string _strDescription;
		private int? _intRating;
		private DateTime? _dtExpires;
		private DateTime? _dtLastClick;
		
		
		/// <summary>
		/// Leaves ID at 0 and Path null.
		/// </summary>
		internal PageLE(LinkEdit link)
		{
			_link = link;
		}
		
		internal PageLE(LinkEdit link, ILinkID linkUrl)
		{
			_link = link;
			
			_lngID = linkUrl.PageID;
			_strPath = linkUrl.PagePath;
		}
		
		internal PageLE(LinkEdit link, PageLE pageCopy)
		{
			_link = link;
			
			_lngID = pageCopy._lngID;
			_strPath = pageCopy._strPath;
			
			_strName = pageCopy._strName;
			_strDescription = pageCopy._strDescription;
			_intRating = pageCopy._intRating;
			_dtExpires = pageCopy._dtExpires;
			_dtLastClick = pageCopy._dtLastClick;
		}
		
		
		public LinkEdit Link
		{
			get => _link;
		}
		
		public long ID
		{
			get => _lngID;
			
			private set => _lngID = value;
		}
		
		public string Path
		{
			get => _strPath;
			
			private set => _strPath = value;
		}
		
		public string Name
		{
			get
			{
				// Null is reported as an empty string, so callers such as LinkEdit.Title need no
				// null check.
				return (_strName != null)
					? _strName
					: string.Empty;
			}
			
			set => SetAndNotify(ref _strName, value);
		}
		
		public string Description
		{
			get
			{
				return (_strDescription != null)
					? _strDescription
					: string.Empty;
			}
			
			set => SetAndNotify(ref _strDescription, value);
		}
		
		public int? Rating
		{
			get => _intRating;
			
			set
			{
				// Zero is stored as null, so 0 and no rating read back the same: setting 3 keeps
				// 3, while setting 0 gives null.
				value = (0 == value)
					? default(int?)
					: value;
				
				SetAndNotify(ref _intRating, value);
			}
		}
		
		public DateTime? DateExpires
		{
			get => _dtExpires;
			
			set => SetAndNotify(ref _dtExpires, value);
		}
		
		public DateTime? DateLastClick
		{
			get => _dtLastClick;
			
			set => SetAndNotify(ref _dtLastClick, value);
		}
    }
}
