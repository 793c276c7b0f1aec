/*
 * Base for panels that edit one rule of type TRule. Assigning Parameters hands its rule to the
 * shared header and match-condition component models, and exposes that rule as Rule and its
 * document as Document. Subclasses override ParametersChanging and ParametersChanged to detach and
 * reattach their own components around each swap.
 */
using Linker.WPFGUI.WindowViewModel.AutoFile.Component;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.Document;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_BaseRuleModel<TRule> : RuleEditor_BaseModel
		where TRule : Rule_Base
	{
		private RuleParams<TRule> _ruleParameters;
		private TRule _ruleEdit;

		private readonly ComponentRuleHeaderModel _ruleHeaderModel;
		private readonly ComponentMatchConditionModel _matchConditionModel;


		public RuleEditor_BaseRuleModel()
		{
			_ruleHeaderModel = new ComponentRuleHeaderModel();
			_matchConditionModel = new ComponentMatchConditionModel();
		}

		public TRule Rule
		{
			get { return _ruleEdit; }
			private set
			{
				if (!Equals(_ruleEdit, value))
				{
					_ruleEdit = value;

					RaisePropertyChanged("Rule");
				}
			}
		}

		public RuleParams<TRule> Parameters
		{
			get { return _ruleParameters; }
			set
			{
				if (!Equals(_ruleParameters, value))
				{
					// Runs before any field changes, so an override still sees the old Rule and
					// can detach from it.
					ParametersChanging();

					if (_ruleParameters != null)
					{
						// Both components are cleared before the new rule is assigned, so neither
						// goes straight from one rule to the next.
						_ruleHeaderModel.Rule = null;
						_matchConditionModel.Rule = null;
					}

					_ruleParameters = value;

					if (_ruleParameters != null)
					{
						_ruleHeaderModel.Rule = _ruleParameters.Rule;
						_matchConditionModel.Rule = _ruleParameters.Rule;
					}

					Rule = _ruleParameters?.Rule;

					// Runs after Rule is updated, so overrides see the new rule and Document; both
					// are null when Parameters was set to null.
					ParametersChanged();
				}
			}
		}

		public LinkerDocument Document
		{
			get { return _ruleParameters?.Document; }
		}

		public ComponentRuleHeaderModel RuleHeader
		{
			get { return _ruleHeaderModel; }
		}

		public ComponentMatchConditionModel MatchCondition
		{
			get { return _matchConditionModel; }
		}

		protected virtual void ParametersChanging()
		{
		}

		protected virtual void ParametersChanged()
		{
		}
	}
}
