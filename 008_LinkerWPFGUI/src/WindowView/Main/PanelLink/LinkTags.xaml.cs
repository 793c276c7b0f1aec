/*
 * Code-behind for the tag panel, which passes routed commands and keyboard input to the
 * LinkTagsModel in the DataContext. Six routed commands for selecting, checking, deleting and
 * editing are bound on the control, and each goes to the matching model command. EditItem goes to
 * CommandTagEdit and DeleteItem goes to CommandDeleteTag. Enter in the quick-tag box adds a tag,
 * while Enter and Escape in an edit box save or cancel the edit through CanSaveEdit and CloseEdit.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

namespace Linker.WPFGUI.WindowView.Main.PanelLink {
	/// <summary>
	/// Interaction logic for LinkTags
	/// </summary>
	public partial class LinkTags : UserControl, IViewModelContainer {

		#region Private Variables

		/// <summary>
		/// Built once, on the first read of RoutedCommandBindings, and added to CommandBindings in
		/// the constructor.
		/// </summary>
		CommandBindingCollection _routedCommandBindings;

		#endregion

		#region Constructors

		public LinkTags() {
			InitializeComponent();

			this.CommandBindings.AddRange(RoutedCommandBindings);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Null when the DataContext is another type; each handler then returns at once and
		/// CanExecute stays false.
		/// </summary>
		public LinkTagsModel ViewModel {
			get { return this.DataContext as LinkTagsModel; }
		}

		public BaseViewModel LocalViewModel {
			get { return this.DataContext as LinkTagsModel; }
		}

		public CommandBindingCollection RoutedCommandBindings {
			get {
				if (_routedCommandBindings == null) {
					_routedCommandBindings = new CommandBindingCollection {
						new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
						new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),
						new CommandBinding(CoreCommands.CheckSelected, ActionCheckSelected, CanCheckSelected),
						new CommandBinding(CoreCommands.CheckAll, ActionCheckAll, CanCheckAll),
						new CommandBinding(LocalCommands.DeleteItem, ActionDeleteItem, CanDeleteItem),
						new CommandBinding(LocalCommands.EditItem, ActionRenameItem, CanRenameItem)
					};
				}

				return _routedCommandBindings;
			}
		}

		#endregion

		#region Routed Command Handlers

		void ActionSelectAll(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandSelectAll.Execute(e.Parameter);
		}

		void CanSelectAll(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
		}

		void ActionSelectNone(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandSelectNone.Execute(e.Parameter);
		}

		void CanSelectNone(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
		}

		void ActionCheckSelected(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandCheckSelected.Execute(e.Parameter);
		}

		void CanCheckSelected(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandCheckSelected.CanExecute(e.Parameter);
		}

		void ActionCheckAll(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandCheckAll.Execute(e.Parameter);
		}

		void CanCheckAll(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandCheckAll.CanExecute(e.Parameter);
		}

		void ActionRenameItem(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandTagEdit.Execute(e.Parameter);
		}

		void CanRenameItem(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandTagEdit.CanExecute(e.Parameter);
		}

		void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandDeleteTag.Execute(e.Parameter);
		}

		void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandDeleteTag.CanExecute(e.Parameter);
		}

		#endregion

		#region Event Override

		/// <summary>
		/// Taking focus on a click puts this control in the route of the bound commands.
		/// </summary>
		protected override void OnMouseDown(MouseButtonEventArgs e) {
			Focus();

			base.OnMouseDown(e);
		}

		private void QuickTag_OnPreviewKeyDown(object sender, KeyEventArgs e) {
			if (ViewModel == null) return;

			switch (e.Key) {
				case Key.Return:
					// The add command is checked and run with a null parameter; Enter is marked
					// handled even when the command can't run, so the key goes no further.
					if (ViewModel.CommandTagAdd.CanExecute(null)) ViewModel.CommandTagAdd.Execute(null);
					e.Handled = true;
					break;
			}
		}

		private void TextBox_Loaded(object sender, RoutedEventArgs e) {

			// A text box is focused and has its text selected as soon as it loads, so typing
			// replaces that text.
			if (sender is TextBox tb) {
				tb.Focus();
				tb.SelectAll();
			}

		}

		private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e) {
			if (ViewModel == null) return;

			switch (e.Key) {
				case Key.Return:
					// Enter saves only when CanSaveEdit allows it; otherwise the edit stays open,
					// because the key is handled either way.
					if (ViewModel.CanSaveEdit()) ViewModel.CloseEdit(true);
					e.Handled = true;
					break;
				case Key.Escape:
					// Escape closes the edit without saving.
					ViewModel.CloseEdit(false);
					e.Handled = true;
					break;
			}
		}

		private void Editable_OnLostFocus(object sender, RoutedEventArgs e) {
		}

		private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			// Handling the preview stops the right press from reaching the list and its items, so
			// a right-click does not change the selection.
			e.Handled = true;
		}

		#endregion

	}
}
