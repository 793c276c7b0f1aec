/*
 * Represents one node of a folder tree with a Guid ID, a parent ID, a cleaned name and a depth
 * counted from the Home folder at depth 0. Equality and hashing use the ID only. CreateHome builds
 * the root and Create builds unsaved folders. MoveTo re-parents a folder and recomputes its depth,
 * and NameComparer sorts Home ahead of every other folder.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;


namespace Linker.Storage.Contract.Model
{
	public class Folder : NotificationObject, ITreeItem<Guid>
	{
		private Guid _guidID;
		private Guid _guidParentID;
		private string _strName;
		private int _intDepth;
		
		
		public Folder()
		{ }
		
		private Folder(Folder folderCopy)
		{
			_guidID = folderCopy._guidID;
			_guidParentID = folderCopy._guidParentID;
			_strName = folderCopy._strName;
			_intDepth = folderCopy._intDepth;
		}
		
		
		public Guid ID
		{
			get => _guidID;
			
			set => _guidID = value;
		}
		
		public Guid ParentID
		{
			get => _guidParentID;
			
			set => _guidParentID = value;
		}
		
		public string Name
		{
			get => _strName;
			
			set
			{
				value = FolderHelper.CleanFolderName(value);
				SetAndNotify(ref _strName, value);
			}
		}
		
		public int Depth
		{
			get => _intDepth;
			
			set => SetAndNotify(ref _intDepth, value);
		}
		
		
		public bool IsNew()
		{
			return _guidID == Guid.Empty;
		}
		
		/// <summary>
		/// Copies only the name, and it goes through the setter, so the name is cleaned again and
		/// this folder's ID, parent and depth stay as they are.
		/// </summary>
		public void UpdateFrom(Folder folder)
		{
			Name = folder.Name;
		}
		
		/// <summary>
		/// Refuses to move a folder into itself and returns false in that case. Otherwise it sets
		/// the parent and a depth one below the target, so a target at depth 2 gives depth 3. Both
		/// fields are written directly rather than through SetAndNotify.
		/// </summary>
		public bool MoveTo(Folder folderDest)
		{
			if (_guidID == folderDest.ID) return false;
			
			_guidParentID = folderDest.ID;
			_intDepth = (folderDest.Depth + 1);
			return true;
		}
		
		public object Clone()
		{
			return new Folder(this);
		}
		
		protected bool Equals(Folder other)
		{
			return _guidID.Equals(other._guidID);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			
			return obj is Folder objFolder
				? Equals(objFolder)
				: false;
		}
		
		public override int GetHashCode()
		{
			return _guidID.GetHashCode();
		}
		
		
		/// <summary>
		/// The root gets the fixed KnownFolder.Home ID, an empty parent and depth 0, and its name
		/// is assigned directly without FolderHelper cleaning.
		/// </summary>
		public static Folder CreateHome()
		{
			return new Folder
			{
				_guidID = KnownFolder.Home,
				_guidParentID = Guid.Empty,
				_strName = "Home",
				_intDepth = 0,
			};
		}
		
		/// <summary>
		/// Leaves the ID empty so that IsNew returns true, and sets depth 0 whatever the parent is.
		/// </summary>
		public static Folder Create(Guid guidParentID, string strName)
		{
			return new Folder
			{
				_guidID = Guid.Empty,
				_guidParentID = guidParentID,
				_strName = FolderHelper.CleanFolderName(strName),
				_intDepth = 0,
			};
		}
		
		
		public class NameComparer : IComparer<Folder>
		{
			public int Compare(Folder x, Folder y)
			{
				int nCompare;
				// Home sorts before every other folder and ties only with itself. Any other pair
				// orders by name ignoring case, then by ID.
				if (x.ID == KnownFolder.Home)
				{
					nCompare = (y.ID == KnownFolder.Home)
						? 0 : -1;
				}
				else if (y.ID == KnownFolder.Home)
				{
					nCompare = 1;
				}
				else
				{
					nCompare = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
					if (nCompare == 0)
						nCompare = x.ID.CompareTo(y.ID);
				}
				
				return nCompare;
			}
		}
	}
}
