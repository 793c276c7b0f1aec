/*
 * Panel for editing a link-tag rule. It lists the tag operation choices and wraps a tag selector
 * bound to the rule's TagsFile. The selector's parameters are cleared before each Parameters swap
 * and rebuilt for the new rule and document afterwards.
 */
using System.Collections.Generic;
using Linker.WPFGUI.ComponentViewModel;
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.Text.Common;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_LinkTagModel : RuleEditor_BaseRuleModel<Rule_LinkTag>
	{
		private readonly TagSelectModel _tagSelect;


		public RuleEditor_LinkTagModel() : base()
		{
			Title = "Edit Rule: Tag Link";

			_tagSelect = new TagSelectModel();
		}

		public IEnumerable<ListEntry<TagOperation>> OperationList
		{
			get { return Enum<TagOperation>.GetDisplayList(); }
		}

		public TagSelectModel TagSelect
		{
			get { return _tagSelect; }
		}

		protected override void ParametersChanging()
		{
			if (Rule != null)
			{
				// Cleared while the old rule is still in place, because the base calls this before
				// it changes Rule.
				_tagSelect.Parameters = null;
			}

			base.ParametersChanging();
		}

		protected override void ParametersChanged()
		{
			if (Rule != null)
			{
				_tagSelect.Parameters = new TagSelectParams(Document, Rule.TagsFile, true);
			}

			RaisePropertyChanged("TagSelect");

			base.ParametersChanged();
		}
	}
}
