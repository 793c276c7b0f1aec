/*
 * Base for rule editor panel models: holds a title that only subclasses set, with change
 * notification.
 */
using WelmeLio.Core.Common;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_BaseModel : NotificationObject
	{
		private string _strPanelTitle;


		public RuleEditor_BaseModel()
		{
		}

		public string Title
		{
			get { return _strPanelTitle; } 
			protected set { this.SetAndNotify(ref _strPanelTitle, value, "Title"); }
		}
	}
}
