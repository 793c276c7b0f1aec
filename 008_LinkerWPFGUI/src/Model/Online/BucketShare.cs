/*
 * Describes one share of a bucket as a bindable email address with a single update flag. Read and
 * Update are opposite views of that flag, for binding to paired controls. Setting either one goes
 * through AllowUpdate, which notifies both when the flag changes.
 */
using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using Linker.Storage.Contract.Common;

namespace Linker.WPFGUI.Model.Online
{
	public class BucketShare : NotificationObject, IListItem<string>, ICloneable
	{
		//Variables
		//---------

		private string _strEmail;
		private bool _allowUpdate;

		//IClone
		//------

		public object Clone()
		{
			return new BucketShare()
			{
				_strEmail = this._strEmail,
				_allowUpdate = this._allowUpdate,
			};
		}

		//Implementation
		//--------------

		public string ID
		{
			// The email also serves as the list item key.
			get { return _strEmail; }
		}

		public string Email
		{
			get { return _strEmail; }
			set
			{
				// The email goes through the same cleaning as bucket names before it is stored.
				value = BucketHelper.CleanBucketName(value);
				SetAndNotify(ref _strEmail, value, nameof(Email));
			}
		}

		public bool AllowUpdate
		{
			get { return _allowUpdate; }
			set
			{
				if (SetAndNotify(ref _allowUpdate, value, nameof(AllowUpdate)))
				{
					RaisePropertyChanged(nameof(Read));
					RaisePropertyChanged(nameof(Update));
				}
			}
		}

		public bool Read
		{
			get { return !_allowUpdate; }
			set { AllowUpdate = !value; }
		}

		public bool Update
		{
			get { return _allowUpdate; }
			set { AllowUpdate = value; }
		}

		public void UpdateFrom(BucketShare bucketEditing)
		{
			this.Email = bucketEditing._strEmail;
			this.AllowUpdate = bucketEditing._allowUpdate;
		}

		public bool IsNew()
		{
			return this.ID == string.Empty;
		}
	}
}
