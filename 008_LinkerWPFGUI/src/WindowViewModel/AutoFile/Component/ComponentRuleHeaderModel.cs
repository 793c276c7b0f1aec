/*
 * Holds the rule shown in an editor's header and raises a Rule change notification only when a
 * value not equal to the current one is assigned.
 */
using Linker.Engine.AutoFile.Rules.Shared;


namespace Linker.WPFGUI.WindowViewModel.AutoFile.Component
{
    public class ComponentRuleHeaderModel : WelmeLio.Core.Common.NotificationObject
    {
        Rule_Base _ruleBase;

        public ComponentRuleHeaderModel() { }

        public Rule_Base Rule
        {
            get { return _ruleBase; }
            set
            {
                if (!Equals(_ruleBase, value))
                {
                    _ruleBase = value;
                    RaisePropertyChanged(() => Rule);
                }
            }
        }
    }
}
