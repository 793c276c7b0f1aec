/*
 * Represents a tag with a Guid ID, a name cleaned by TagHelper.CleanTagName, and a display color
 * stored as an int. Identity, equality and hashing rest on the ID alone, and an empty Guid marks
 * an unsaved tag, which is what Create builds. NameComparer orders tags by name, then by ID, and
 * MakeLocation and ToString render the tag as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Linker.Storage.Contract.Common;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;


namespace Linker.Storage.Contract.Model
{
	public class Tag : NotificationObject, IListItem<Guid>, ICloneable
	{
		private Guid _guidID;
		private string _strName;
		private int _intDisplayColor;
		
		
		public Tag()
		{ }
		
		private Tag(Tag tagCopy)
		{
			_guidID = tagCopy._guidID;
			_strName = tagCopy._strName;
			_intDisplayColor = tagCopy._intDisplayColor;
		}
		
		
		public Guid ID
		{
			get => _guidID;
			
			set => _guidID = value;
		}
		
		public string Name
		{
			get => _strName;
			
			set
			{
				value = TagHelper.CleanTagName(value);
				SetAndNotify(ref _strName, value);
			}
		}
		
		public int DisplayColor
		{
			get => _intDisplayColor;
			
			set => SetAndNotify(ref _intDisplayColor, value);
		}
		
		
		public bool IsNew()
		{
			return _guidID == Guid.Empty;
		}
		
		/// <summary>
		/// Copies the name and color through the setters, so the name is cleaned again and both
		/// values pass through SetAndNotify, while the ID is kept.
		/// </summary>
		public void UpdateFrom(Tag linkView)
		{
			Name = linkView.Name;
			DisplayColor = linkView.DisplayColor;
		}
		
		/// <summary>
		/// Prefixes the stored name with '#', so a tag named news gives #news; a null name gives
		/// just #.
		/// </summary>
		public string MakeLocation()
		{
			var sb = new StringBuilder();
			sb.Append('#');
			sb.Append(_strName);
			return sb.ToString();
		}
		
		public override string ToString()
		{
			return Name;
		}
		
		protected bool Equals(Tag other)
		{
			return _guidID.Equals(other._guidID);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			
			return obj is Tag objTag
				? Equals(objTag)
				: false;
		}
		
		public override int GetHashCode()
		{
			return _guidID.GetHashCode();
		}
		
		public object Clone()
		{
			return new Tag(this);
		}
		
		
		/// <summary>
		/// Writes the fields directly: the name is cleaned once here, and the empty ID makes IsNew
		/// return true.
		/// </summary>
		public static Tag Create(string strName, int displayColor)
		{
			return new Tag
			{
				_guidID = Guid.Empty,
				_strName = TagHelper.CleanTagName(strName),
				_intDisplayColor = displayColor,
			};
		}
		
		
		public class NameComparer : IComparer<Tag>
		{
			public int Compare(Tag x, Tag y)
			{
				// Ties on name ignoring case are broken by Guid order, so tags with the same name
				// still sort in a stable order.
				var nCompare = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
				if (nCompare == 0)
					nCompare = x.ID.CompareTo(y.ID);
				
				return nCompare;
			}
		}
	}
}
