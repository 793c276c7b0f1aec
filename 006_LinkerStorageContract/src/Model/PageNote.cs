/*
 * Holds the free-text note of one page, keyed by the page ID taken from the link at construction.
 */
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;


namespace Linker.Storage.Contract.Model
{
	public class PageNote : NotificationObject
	{
		private long _lngPageID;
		private string _strNote;
		
		
		public PageNote(ILinkID linkUrl)
		{
			_lngPageID = linkUrl.PageID;
		}
		
		
		public long PageID
		{
			get => _lngPageID;
			
			private set => _lngPageID = value;
		}
		
		public string Note
		{
			get => _strNote;
			
			set => SetAndNotify(ref _strNote, value);
		}
		
		
		public bool HaveNote
		{
			get => (false == string.IsNullOrEmpty(_strNote));
		}
		
		
		public void AppendToNote(string nodeAppend)
		{
			// An empty note is simply replaced; otherwise a blank line separates the old and new
			// text, so "a" then "b" gives "a", a blank line, then "b".
			if (string.IsNullOrEmpty(_strNote))
				_strNote = nodeAppend;
			else
				_strNote += ("\n\n" + nodeAppend);
		}
	}
}
