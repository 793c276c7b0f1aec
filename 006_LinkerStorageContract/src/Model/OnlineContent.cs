/*
 * Holds the fetched HTML and plain text of one page, keyed by the page ID taken from the link at
 * construction. That ID cannot change afterwards.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Common;


namespace Linker.Storage.Contract.Model
{
	public class OnlineContent : NotificationObject
	{
		private long _lngPageID;
		private string _strContentHTML;
		private string _strContentText;
		
		
		public OnlineContent(ILinkID linkUrl)
		{
			_lngPageID = linkUrl.PageID;
		}
		
		
		public long PageID
		{
			get => _lngPageID;
			
			private set => _lngPageID = value;
		}
		
		public string ContentHTML
		{
			get => _strContentHTML;
			
			set => SetAndNotify(ref _strContentHTML, value);
		}
		
		public string ContentText
		{
			get => _strContentText;
			
			set => SetAndNotify(ref _strContentText, value);
		}
		
		
		public bool HaveContent
		{
			// Looks at the HTML only, so text without HTML counts as no content.
			get => (false == string.IsNullOrEmpty(_strContentHTML));
		}
	}
}
