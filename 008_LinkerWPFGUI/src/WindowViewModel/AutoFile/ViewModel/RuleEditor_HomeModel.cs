/*
 * Guide panel model, used when no rule is selected for editing.
 */
namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_HomeModel : RuleEditor_BaseModel
	{
		public RuleEditor_HomeModel() : base()
		{
			Title = "Guide";
		}
	}
}
