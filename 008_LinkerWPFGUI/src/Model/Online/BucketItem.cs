/*
 * Holds one bucket's ID, name, access level and link count as a bindable object that raises change
 * notifications. Changing Level also notifies the derived LevelName and IsOwner properties.
 * UpdateFrom copies the ID, name and link count from another instance through the property
 * setters, so bindings hear about each change.
 */
using System;
using Linker.Storage.Contract.Common;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace Linker.WPFGUI.Model.Online
{
	public class BucketItem : NotificationObject, IListItem<Guid>, ICloneable
	{
		public enum AcessLevel
		{
			View = 0,

			Update = 1,

			Owner = 2,
		}

		//Variables
		//---------

		private Guid _guidID;
		private string _strName;
		AcessLevel _accessLevel = AcessLevel.View;
		private int _linkCount;

		//IClone
		//------

		public object Clone()
		{
			return new BucketItem()
			{
				_guidID = this._guidID,
				_strName = this._strName,
				_linkCount = this._linkCount,
			};
		}

		//Implementation
		//--------------

		public Guid ID
		{
			get { return _guidID; }
			set { _guidID = value; }
		}

		public string Name
		{
			get { return _strName; }
			set
			{
				// The incoming name is cleaned before it is stored and compared, so the stored
				// value can differ from the one assigned.
				value = BucketHelper.CleanBucketName(value);
				SetAndNotify(ref _strName, value, nameof(Name));
			}
		}

		public AcessLevel Level
		{
			get { return _accessLevel; }
			set
			{
				// The dependent properties are notified only when SetAndNotify reports that the
				// level actually changed.
				if (SetAndNotify(ref _accessLevel, value, nameof(Level)))
				{
					RaisePropertyChanged(nameof(LevelName));
					RaisePropertyChanged(nameof(IsOwner));
				}
			}
		}

		public int LinkCount
		{
			get { return _linkCount; }
			set { SetAndNotify(ref _linkCount, value, nameof(LinkCount)); }
		}

		public string LevelName
		{
			get
			{
				switch (_accessLevel)
				{
					case AcessLevel.View: return "Read Only";
					case AcessLevel.Update: return "Editable";
					case AcessLevel.Owner: return "Owner";
					// Any value outside the three defined levels is shown as read only.
					default: return "Read Only";
				}
			}
		}

		public bool IsOwner
		{
			get { return _accessLevel == AcessLevel.Owner; }
		}

		public void UpdateFrom(BucketItem bucketEditing)
		{
			this.ID = bucketEditing._guidID;
			this.Name = bucketEditing._strName;
			this.LinkCount = bucketEditing._linkCount;
		}

		public bool IsNew()
		{
			// A Guid.Empty ID, such as the one set by BucketCollectionHelper.AddName, marks the
			// bucket as new.
			return this.ID == System.Guid.Empty;
		}
	}
}
