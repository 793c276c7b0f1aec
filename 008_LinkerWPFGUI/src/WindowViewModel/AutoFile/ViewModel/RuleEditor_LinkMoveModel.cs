/*
 * Panel for editing a link-move rule. Besides the shared header and match components, it offers
 * the folder operation choices and a multi-folder selector bound to the rule's FoldersFile. The
 * selector's parameters are cleared before each Parameters swap and rebuilt for the new rule and
 * document afterwards.
 */
using System.Collections.Generic;
using Linker.WPFGUI.ComponentViewModel;
using Linker.Engine.AutoFile.Rules;
using Linker.Engine.AutoFile.Rules.Constants;
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.Text.Common;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel
{
	public class RuleEditor_LinkMoveModel : RuleEditor_BaseRuleModel<Rule_LinkMove>
	{
		private readonly FolderSelectMultiModel _folderSelectMulti;


		public RuleEditor_LinkMoveModel() : base()
		{
			Title = "Edit Rule: Move Link";
			
			_folderSelectMulti = new FolderSelectMultiModel();
		}

		public IEnumerable<ListEntry<FolderOperation>> OperationList
		{
			get { return Enum<FolderOperation>.GetDisplayList(); }
		}

		public FolderSelectMultiModel FolderSelectMulti
		{
			get { return _folderSelectMulti; }
		}

		protected override void ParametersChanging()
		{
			if (Rule != null)
			{
				_folderSelectMulti.Parameters = null;
			}

			base.ParametersChanging();
		}

		protected override void ParametersChanged()
		{
			if (Rule != null)
			{
				_folderSelectMulti.Parameters = new FolderSelectMultiParams(Document, Rule.FoldersFile, true);
			}

			// Raised whether or not a rule is present, so bindings re-read the selector after
			// every swap.
			RaisePropertyChanged("FolderSelectMulti");

			base.ParametersChanged();
		}
	}
}
