/*
 * Panel for editing a link-delete rule; adds only its title to the base.
 */
using Linker.Engine.AutoFile.Rules;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_LinkDeleteModel : RuleEditor_BaseRuleModel<Rule_LinkDelete>
	{
		public RuleEditor_LinkDeleteModel() : base()
		{
			Title = "Edit Rule: Delete Link";
		}
	}
}
