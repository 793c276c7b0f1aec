/*
 * Code-behind for the panel of auto-filer entries, which passes commands and keys to the
 * SharedAutoFileModel in the DataContext. CheckAll, EditItem and DeleteItem are bound on the
 * control and passed to CommandCheckAll, CommandAutoFilerEdit and CommandAutoFilerDelete. Two
 * entry boxes add a new entry on Enter through the same CommandAutoFilerAdd, and a DOCUMENT or
 * SHARED parameter tells the two kinds apart. Edit boxes save or cancel with Enter and Escape.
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
	/// Interaction logic for SharedAutoFile
	/// </summary>
	public partial class SharedAutoFile : UserControl, IViewModelContainer {

		#region Private Variables

		/// <summary>
		/// Created once, on the first read, and added to CommandBindings in the constructor.
		/// </summary>
		CommandBindingCollection _routedCommandBindings;

		#endregion

		#region Constructors

		public SharedAutoFile() {
			InitializeComponent();

			this.CommandBindings.AddRange(RoutedCommandBindings);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Null for any other DataContext; the handlers then return at once and CanExecute stays
		/// false.
		/// </summary>
		public SharedAutoFileModel ViewModel {
			get { return this.DataContext as SharedAutoFileModel; }
		}

		public BaseViewModel LocalViewModel {
			get { return this.DataContext as SharedAutoFileModel; }
		}

		public CommandBindingCollection RoutedCommandBindings {
			get {
				if (_routedCommandBindings == null) {
					_routedCommandBindings = new CommandBindingCollection {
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

			ViewModel.CommandAutoFilerEdit.Execute(e.Parameter);
		}

		void CanRenameItem(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandAutoFilerEdit.CanExecute(e.Parameter);
		}

		void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandAutoFilerDelete.Execute(e.Parameter);
		}

		void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandAutoFilerDelete.CanExecute(e.Parameter);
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

		private void NewDocument_OnPreviewKeyDown(object sender, KeyEventArgs e) {
			if (ViewModel == null) return;

			switch (e.Key) {
				case Key.Return:
					// The DOCUMENT parameter is passed to both CanExecute and Execute; Enter is
					// marked handled even when the add can't run.
					if (ViewModel.CommandAutoFilerAdd.CanExecute("DOCUMENT")) ViewModel.CommandAutoFilerAdd.Execute("DOCUMENT");
					e.Handled = true;
					break;
			}
		}

		private void NewShared_OnPreviewKeyDown(object sender, KeyEventArgs e) {
			if (ViewModel == null) return;

			switch (e.Key) {
				case Key.Return:
					// Works like the document box but passes SHARED.
					if (ViewModel.CommandAutoFilerAdd.CanExecute("SHARED")) ViewModel.CommandAutoFilerAdd.Execute("SHARED");
					e.Handled = true;
					break;
			}
		}

		private void TextBox_Loaded(object sender, RoutedEventArgs e) {

			// A text box is focused with its text selected as soon as it loads.
			if (sender is TextBox tb) {
				tb.Focus();
				tb.SelectAll();
			}

		}

		private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e) {
			if (ViewModel == null) return;

			switch (e.Key) {
				case Key.Return:
					// Enter saves only if CanSaveEdit allows it; the key is handled either way, so
					// a refused save leaves the edit open.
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
			// Handling the preview keeps the right press from reaching the list items, so a
			// right-click leaves the selection as it is.
			e.Handled = true;
		}

		#endregion

	}
}
