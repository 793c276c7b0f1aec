/*
 * Holds one metadata entry for a page: its ID, type, value and creation time. It is keyed by the
 * page ID taken from the link at construction, which stays fixed afterwards.
 */
using System;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Extensions;


namespace Linker.Storage.Contract.Model
{
	public class OnlineMeta : NotificationObject
	{
		private long _lngPageID;
		private string _strMetaID;
		private MetaType _metaType;
		private string _strValue;
		private DateTime _dateCreated;
		
		
		public OnlineMeta(ILinkID linkUrl)
		{
			_lngPageID = linkUrl.PageID;
		}
		
		
		public long PageID
		{
			get => _lngPageID;
			
			private set => _lngPageID = value;
		}
		
		public string MetaID
		{
			get => _strMetaID;
			
			set
			{
				// Every new ID passes through CaseCapitalise before it is compared with the old
				// value and stored.
				value = value.CaseCapitalise();
				SetAndNotify(ref _strMetaID, value);
			}
		}
		
		public MetaType Type
		{
			get => _metaType;
			
			set => SetAndNotify(ref _metaType, value);
		}
		
		public string Value
		{
			get => _strValue;
			
			set => SetAndNotify(ref _strValue, value);
		}
		
		public DateTime DateCreated
		{
			get => _dateCreated;
			
			set => SetAndNotify(ref _dateCreated, value);
		}
	}
}
