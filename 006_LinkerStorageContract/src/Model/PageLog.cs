/*
 * Holds one log entry for a page, with its type, creation time and text. It is keyed by the page
 * ID taken from the link at construction, which stays fixed afterwards.
 */
using System;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;


namespace Linker.Storage.Contract.Model
{
	public class PageLog : NotificationObject
	{
		private long _lngPageID;
		private LogType _logType;
		private DateTime _dateCreated;
		private string _strEntry;
		
		
		public PageLog(ILinkID linkUrl)
		{
			_lngPageID = linkUrl.PageID;
		}
		
		
		public long PageID
		{
			get => _lngPageID;
			
			private set => _lngPageID = value;
		}
		
		public LogType Type
		{
			get => _logType;
			
			set => SetAndNotify(ref _logType, value);
		}
		
		public DateTime DateCreated
		{
			get => _dateCreated;
			
			set => SetAndNotify(ref _dateCreated, value);
		}
		
		public string Entry
		{
			get => _strEntry;
			
			set => SetAndNotify(ref _strEntry, value);
		}
		
		
		public bool HaveLog
		{
			// True only for a non-empty entry; the type and date play no part.
			get => (false == string.IsNullOrEmpty(_strEntry));
		}
	}
}
