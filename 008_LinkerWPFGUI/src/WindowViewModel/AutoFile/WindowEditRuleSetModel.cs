/*
 * Window view model for editing a set of automatic filing rules. Setting EditSource links the
 * source's rule list to a selectable view collection through a sync adaptor, picks a first rule,
 * and sets the title and scratch text. Selecting a rule asks RuleEditorViewFactory for a matching
 * panel model, which is shown as PanelItem. The add, delete, reorder, undo and redo commands
 * change the AutoFiller's Rules collection, and the adaptor mirrors those changes into ViewRules.
 * ConfirmClose and CompleteOperation let the window save changes before closing.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Linker.Engine.AutoFile.Rules.Helper;
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;
using Linker.WPFGUI.WindowViewModel.AutoFile.ViewModel;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using Linker.WPFGUI.WindowViewModel.AutoFile.Mapper;
using Linker.WPFGUI.WindowViewModel.Shared;

namespace Linker.WPFGUI.WindowViewModel.AutoFile
{
	public class WindowEditRuleSetModel : LinkerWindowViewModel
	{
		/// <summary>
		/// Replaced by RuleSet_UpdateTitle whenever EditSource changes.
		/// </summary>
		private string _strInstanceTitle = "Edit Automatic Filing Rules";
		private AutoFileEditParams _autoFileEditParams;
		private RuleEditor_BaseModel _objPanelModel;

		private ItemSelect<Rule_Base> _ruleEdit;
		/// <summary>
		/// View-side copy of the rules, each wrapped in an ItemEdit; it holds the selection that
		/// the move commands use and allows lookup by rule.
		/// </summary>
		private readonly BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>> _viewRules;
		/// <summary>
		/// Keeps _viewRules in step with the current source's rules; a new adaptor is built for
		/// each source and the old one is disposed.
		/// </summary>
		private ObservableToBoundAdaptor<Rule_Base, ItemEdit<Rule_Base>> _viewSyncAdaptor;

		private bool _bAddRulesOpen;

		/// <summary>
		/// Scratch text and its selection, as set from the view; the selected span seeds the match
		/// value of newly added rules.
		/// </summary>
		private string _strScratchText = string.Empty;
		private int _intScratchSelStart = 0;
		private int _intScratchSelLength = 0;

		private RelayCommand _relayCmdSetCurrent;
		private RelayCommand _relayCmdAdd;
		private RelayCommand _relayCmdDelete;
		private RelayCommand _relayCmdMove;
		private RelayCommand _relayCmdSave;
		private RelayCommand _relayCmdShowAdd;
		private RelayCommand _relayCmdUndo;
		private RelayCommand _relayCmdRedo;
		private RelayCommand _relayCmdShowOption;


		public WindowEditRuleSetModel()
		{
			// Created once for the window's life; the lambda wraps each rule that the adaptor
			// adds.
			_viewRules = new BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>>(
				(t) => new ItemEdit<Rule_Base>(t));
		}

		protected override void DisposeObject()
		{
			// Clearing EditSource disposes the sync adaptor before base disposal runs.
			EditSource = null;
#pragma warning disable 252
			base.DisposeObject();
#pragma warning restore 252
		}

		public string InstanceTitle
		{
			get { return _strInstanceTitle; }
			set { this.SetAndNotify(ref _strInstanceTitle, value, "InstanceTitle"); }
		}

		public AutoFileEditParams EditSource
		{
			get { return _autoFileEditParams; }
			set
			{
				if (!Equals(_autoFileEditParams, value))
				{
					// The old adaptor is disposed before the new source's adaptor is built, so two
					// adaptors never feed _viewRules at once.
					if ((_autoFileEditParams != null) && (_viewSyncAdaptor != null))
					{
						_viewSyncAdaptor.Dispose();
						_viewSyncAdaptor = null;
					}

					_autoFileEditParams = value;

					if (_autoFileEditParams != null)
					{
						_viewSyncAdaptor = new ObservableToBoundAdaptor<Rule_Base, ItemEdit<Rule_Base>>(_autoFileEditParams.AutoFiller.Rules, _viewRules, true);
					}

					// Acts only when nothing is selected: it selects the rule at index 0 or, if
					// the list is empty, shows the guide panel.
					CheckSelection(0);

					RuleSet_UpdateTitle();
					RaisePropertyChanged("RuleSet");
					RaisePropertyChanged("ViewRules");
					// Becomes null when the source is cleared.
					ScratchText = _autoFileEditParams?.ScratchText;
				}
			}
		}

		public AutoFiler RuleSet
		{
			get { return _autoFileEditParams.AutoFiller; }
		}

		public bool HaveRuleSet
		{
			get
			{
				// False both when no source is set and when the source has no AutoFiller; the undo
				// and redo checks use this as their guard.
				return (_autoFileEditParams?.AutoFiller != null);
			}
		}

		public RuleEditor_BaseModel PanelItem
		{
			get { return _objPanelModel; }
			set { this.SetAndNotify(ref _objPanelModel, value, "PanelItem"); }
		}

		public BoundItemCollectionSelect<Rule_Base, ItemEdit<Rule_Base>> ViewRules
		{
			get { return _viewRules; }
		}

		public ItemSelect<Rule_Base> EditRuleSelected
		{
			get { return _ruleEdit; }
			set
			{
				if (!Equals(_ruleEdit, value))
				{
					_ruleEdit = value;
					RaisePropertyChanged("EditRuleSelected");

					// Each new selection builds a fresh panel model from the factory; when the
					// selection is cleared, the factory receives null.
					PanelItem = RuleEditorViewFactory.ResolveModel(_autoFileEditParams.Document, _ruleEdit?.Model);
				}
			}
		}

		public bool AddRulesOpen
		{
			get { return _bAddRulesOpen; }
			set { this.SetAndNotify(ref _bAddRulesOpen, value, "AddRulesOpen"); }
		}

		public string ScratchText
		{
			get { return _strScratchText; }
			set { this.SetAndNotify(ref _strScratchText, value, "ScratchText"); }
		}

		public int ScratchSelStart
		{
			get { return _intScratchSelStart; }
			set { this.SetAndNotify(ref _intScratchSelStart, value, "ScratchSelStart"); }
		}

		public int ScratchSelLength
		{
			get { return _intScratchSelLength; }
			set { this.SetAndNotify(ref _intScratchSelLength, value, "ScratchSelLength"); }
		}

		#region Main Buttons

		/// <summary>
		/// For 'Save', saves and returns true whatever the save result; any other parameter returns
		/// false.
		/// </summary>
		public bool? CompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
					RuleSet_Save();
					return true;
			}

			return false;
		}

		/// <summary>
		/// 'Save' is enabled only when a source is set and its rules have changed; every other
		/// parameter is enabled.
		/// </summary>
		public bool CanCompleteOperation(string parameter)
		{
			switch (parameter)
			{
				case "Save":
					if (_autoFileEditParams == null)
					{
						return false;
					}

					return _autoFileEditParams.AutoFiller.HasChanged();
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Returns whether the window may close. With no changes it closes at once. Otherwise the
		/// user is asked: proceeding closes only if the save succeeds, declining closes without
		/// saving, and cancelling keeps the window open.
		/// </summary>
		public bool ConfirmClose()
		{
			bool bClose = true;

			if (_autoFileEditParams.AutoFiller.HasChanged())
			{
				var msg = new MsgActionConfirmSingle()
				{
					Name = "Confirm Close",
					Message = "The current filing rules have changed. Would you like to save them?",
					ShowCancel = true
				};

				// The reply is read from msg straight after SendOne, so the handler sets Proceed
				// and Cancelled on this same object.
				ZoneApplication.Current.Mediator.SendOne(this, msg);

				if (msg.Proceed)
				{
					bClose = RuleSet_Save();
				}
				else
				{
					bClose = !msg.Cancelled;
				}
			}

			return bClose;
		}

		#region Buttons - Add/Delete

		public RelayCommand CommandSetCurrent
		{
			get { return _relayCmdSetCurrent ?? (_relayCmdSetCurrent = new RelayCommand(ActionSetCurrent)); }
		}

		public RelayCommand CommandAdd
		{
			get { return _relayCmdAdd ?? (_relayCmdAdd = new RelayCommand(ActionAdd)); }
		}

		/// <summary>
		/// Only an ItemSelect&lt;Rule_Base&gt; parameter changes the selection; anything else is
		/// ignored.
		/// </summary>
		private void ActionSetCurrent(object objParam)
		{
			if (objParam is ItemSelect<Rule_Base> objSelectItem)
			{
				EditRuleSelected = objSelectItem;
			}
		}

		/// <summary>
		/// The strings 'link_move', 'link_tag' and 'link_delete' choose the rule type; unknown or
		/// non-string parameters add nothing.
		/// </summary>
		private void ActionAdd(object objParam)
		{
			string strParam = objParam as string;

			Rule_Base objRule = null;

			switch (strParam)
			{
				case "link_move":
					objRule = new Engine.AutoFile.Rules.Rule_LinkMove();
					break;

				case "link_tag":
					objRule = new Engine.AutoFile.Rules.Rule_LinkTag();
					break;

				case "link_delete":
					objRule = new Engine.AutoFile.Rules.Rule_LinkDelete();
					break;
			}

			if (objRule != null)
			{
				// The match value starts as the selected scratch text, or empty when there is
				// none. Example: scratch 'news/sport' with start 5 and length 5 gives 'sport'.
				objRule.LinkMatch.ValueCompare = ScratchPad_GetSelection();
				_autoFileEditParams.AutoFiller.Rules.Add(objRule);
				// Relies on the adaptor having already mirrored the added rule into _viewRules, so
				// the new item can be looked up by its rule and selected.
				EditRuleSelected = _viewRules[objRule];
			}
		}

		public RelayCommand CommandDelete
		{
			get { return _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete)); }
		}

		/// <summary>
		/// After confirmation, removes the selected rule by its index, clears the selection, and
		/// then lets CheckSelection pick the rule now at that index.
		/// </summary>
		private void ActionDelete(object objParam)
		{
			if (EditRuleSelected?.Model != null)
			{
				var msg = new MsgActionConfirmSingle()
				{
					Name = "Confirm Delete Step",
					Message = "Are you sure you want to delete this rule?",
				};

				ZoneApplication.Current.Mediator.SendOne(this, msg);

				if (msg.Proceed)
				{
					int intPosition = _autoFileEditParams.AutoFiller.Rules.IndexOf(EditRuleSelected.Model);
					_autoFileEditParams.AutoFiller.Rules.RemoveAt(intPosition);

					// Must be cleared before CheckSelection, which only picks a rule when nothing
					// is selected.
					EditRuleSelected = null;

					// Example: removing index 3 from four rules leaves three, so Min(3, 2) selects
					// index 2; removing the only rule shows the guide panel.
					CheckSelection(intPosition);
				}
			}
		}

		/// <summary>
		/// Enabled whenever an item is selected; ActionDelete also checks that the item wraps a
		/// rule.
		/// </summary>
		private bool ActionCanDelete(object objParam)
		{
			return (EditRuleSelected != null);
		}

		public RelayCommand CommandMove
		{
			get { return _relayCmdMove ?? (_relayCmdMove = new RelayCommand(ActionMove, ActionCanMove)); }
		}

		/// <summary>
		/// Moves every selected rule one step up or down inside a single undo batch; the finally
		/// block closes the batch even if a move throws.
		/// </summary>
		private void ActionMove(object objParam)
		{
			string strParam = objParam as string;

			try
			{
				_autoFileEditParams.AutoFiller.EnterUndoBatch();

				switch (strParam)
				{
					case "up":
						// ToList snapshots the indexes before any rule moves, since MoveItem
						// reorders the rules that _viewRules mirrors.
						foreach (int intPosition in _viewRules.GetSelectedIndexes(false).ToList())
						{
							_autoFileEditParams.AutoFiller.Rules.MoveItem(intPosition, -1);
						}
						break;

					case "down":
						foreach (int intPosition in _viewRules.GetSelectedIndexes(true).ToList())
						{
							_autoFileEditParams.AutoFiller.Rules.MoveItem(intPosition, +1);
						}
						break;
				}
			}
			finally
			{
				_autoFileEditParams.AutoFiller.ExitUndoBatch();
			}
		}

		/// <summary>
		/// Enabled for 'up' or 'down' only when the view's selection can move that way; any other
		/// parameter is disabled.
		/// </summary>
		private bool ActionCanMove(object objParam)
		{
			if (_viewRules == null)
			{
				return false;
			}

			switch (objParam as string)
			{
				case "up":
					return _viewRules.SelectionCanMoveUp();
				case "down":
					return _viewRules.SelectionCanMoveDown();
			}

			return false;
		}

		#endregion

		#region Save Buttons

		public RelayCommand CommandSave
		{
			get { return _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave, ActionCanSave)); }
		}

		private void ActionSave(object objParam)
		{
			RuleSet_Save();
		}

		/// <summary>
		/// Same rule as the 'Save' case of CanCompleteOperation.
		/// </summary>
		private bool ActionCanSave(object obj)
		{
			if (_autoFileEditParams == null)
			{
				return false;
			}

			return _autoFileEditParams.AutoFiller.HasChanged();
		}

		#endregion

		#region Add Rules Buttons

		public RelayCommand CommandShowAdd
		{
			get { return _relayCmdShowAdd ?? (_relayCmdShowAdd = new RelayCommand(ActionShowAdd)); }
		}

		/// <summary>
		/// Sets AddRulesOpen to true; nothing in this class sets it back to false.
		/// </summary>
		private void ActionShowAdd(object obj)
		{
			AddRulesOpen = true;
		}

		#endregion

		#region Undo/Redo

		public ICommand CommandUndo
		{
			get { return _relayCmdUndo ?? (_relayCmdUndo = new RelayCommand(ActionUndo, ActionCanUndo)); }
		}

		/// <summary>
		/// Selects the rule named by UndoStack.Marker, read before Undo runs.
		/// </summary>
		private void ActionUndo(object objParam)
		{
			Redo_PreProcess(RuleSet.UndoBroker.UndoStack.Marker);
			RuleSet.UndoBroker.UndoStack.Undo();
		}

		private bool ActionCanUndo(object objParam)
		{
			if (!HaveRuleSet)
			{
				return false;
			}

			return RuleSet.UndoBroker.UndoStack.CanUndo();
		}

		public ICommand CommandRedo
		{
			get { return _relayCmdRedo ?? (_relayCmdRedo = new RelayCommand(ActionRedo, ActionCanRedo)); }
		}

		/// <summary>
		/// Marker is read both before and after Redo, so the selection follows the rule the redo
		/// touched.
		/// </summary>
		private void ActionRedo(object objParam)
		{
			Redo_PreProcess(RuleSet.UndoBroker.UndoStack.Marker);
			RuleSet.UndoBroker.UndoStack.Redo();
			Redo_PostProcess(RuleSet.UndoBroker.UndoStack.Marker);
		}

		private bool ActionCanRedo(object objParam)
		{
			if (!HaveRuleSet)
			{
				return false;
			}

			return RuleSet.UndoBroker.UndoStack.CanRedo();
		}

		#endregion

		#region Pane Options

		public RelayCommand CommandShowOption
		{
			get { return _relayCmdShowOption ?? (_relayCmdShowOption = new RelayCommand(ActionShowOption)); }
		}

		/// <summary>
		/// Every parameter, including 'home', clears the selection and shows a new guide panel; the
		/// switch changes nothing.
		/// </summary>
		private void ActionShowOption(object objParam)
		{
			string strParam = objParam as string;

			switch (strParam)
			{
				case "home":
					break;
			}

			EditRuleSelected = null;
			PanelItem = new RuleEditor_HomeModel();
		}

		#endregion

		private void RuleSet_UpdateTitle()
		{
			// A null or empty name is shown as 'New Filer' in the title that TitleHelper builds.
			string strName = _autoFileEditParams?.Name;
			const string strSourceTitle = "Edit Automatic Filing Rules";
			InstanceTitle = TitleHelper.MakeFileTitle(strSourceTitle, (string.IsNullOrEmpty(strName) ? "New Filer" : strName), false);
		}

		private bool RuleSet_Save()
		{
			// Returns the source's save result; ConfirmClose uses it to decide whether the window
			// closes.
			return _autoFileEditParams.Save();
		}

		private void Redo_PreProcess(IActionUndo undoAction)
		{
			// Undo actions whose element is not a rule leave the selection unchanged.
			if (undoAction.GetElement() is Rule_Base objRule)
			{
				_viewRules.SetSelectedItem(objRule);
			}
		}

		private void Redo_PostProcess(IActionUndo undoAction)
		{
			if (undoAction.GetElement() is Rule_Base objRule)
			{
				_viewRules.SetSelectedItem(objRule);
			}
		}

		/// <summary>
		/// Does nothing when a rule is already selected. Otherwise it selects the rule at
		/// intPosition, clamped to the last index, or shows the guide panel when the list is empty.
		/// </summary>
		private void CheckSelection(int intPosition)
		{
			if (_viewRules == null)
			{
				return;
			}

			if (EditRuleSelected == null)
			{
				if (_viewRules.Count > 0)
				{
					intPosition = Math.Min(intPosition, _viewRules.Count - 1);
					EditRuleSelected = _viewRules[intPosition];
				}
				else
				{
					PanelItem = new RuleEditor_HomeModel();
				}
			}
		}

		private string ScratchPad_GetSelection()
		{
			// Null or empty scratch text yields an empty match value; otherwise the stored start
			// and length choose the substring.
			if (string.IsNullOrEmpty(_strScratchText))
			{
				return string.Empty;
			}

			return _strScratchText.Substring(_intScratchSelStart, _intScratchSelLength);
		}

		private bool ScratchPad_HaveSelection()
		{
			return (_intScratchSelLength > 0);
		}
	}
}
