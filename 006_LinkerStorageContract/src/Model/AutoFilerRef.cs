/*
 * Represents a named item keyed by a Guid whose name is passed through
 * AutoFileHelper.CleanAutoFilerName whenever it is set through Name. Identity, equality and
 * hashing rest on the ID alone, and an empty Guid marks an unsaved item. The nested NameComparer
 * orders items by name, then by ID.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Common;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;


namespace Linker.Storage.Contract.Model
{
	public class AutoFilerRef : NotificationObject, IListItem<Guid>, ICloneable
	{
		private Guid _guidID;
		private string _strName;
		
		
		public AutoFilerRef()
		{ }
		
		/// <summary>
		/// Copies both fields directly, so Clone neither cleans the name again nor goes through
		/// SetAndNotify.
		/// </summary>
		private AutoFilerRef(AutoFilerRef autoFilerCopy)
		{
			_guidID = autoFilerCopy._guidID;
			_strName = autoFilerCopy._strName;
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
				value = AutoFileHelper.CleanAutoFilerName(value);
				SetAndNotify(ref _strName, value);
			}
		}
		
		
		public bool IsNew()
		{
			return _guidID == Guid.Empty;
		}
		
		public void UpdateFrom(AutoFilerRef autoFiler)
		{
			Name = autoFiler.Name;
		}
		
		public object Clone()
		{
			return new AutoFilerRef(this);
		}
		
		/// <summary>
		/// Compares IDs only, so two unsaved instances, both Guid.Empty, are equal even when their
		/// names differ.
		/// </summary>
		protected bool Equals(AutoFilerRef other)
		{
			return _guidID.Equals(other._guidID);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			
			return obj is AutoFilerRef objAutoFiler
				? Equals(objAutoFiler)
				: false;
		}
		
		public override int GetHashCode()
		{
			return _guidID.GetHashCode();
		}
		
		
		public class NameComparer : IComparer<AutoFilerRef>
		{
			public int Compare(AutoFilerRef x, AutoFilerRef y)
			{
				// Orders by name using case-insensitive ordinal comparison, with equal names
				// falling back to Guid order. The result is 0 only when the names match ignoring
				// case and the IDs match too.
				var nCompare = string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
				if (nCompare == 0)
					nCompare = x.ID.CompareTo(y.ID);
				
				return nCompare;
			}
		}
	}
}
