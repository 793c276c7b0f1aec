/*
 * Code-behind for a notes panel that sends the standard Copy command to the view model's
 * CommandCopyAll and exposes that view model through IViewModelContainer. DataContext is read with
 * "as", so a missing or different view model gives null and both Copy handlers then do nothing.
 * Clicking the panel focuses it so that keyboard commands start from there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

namespace Linker.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Interaction logic for LinkNotes.xaml
    /// </summary>
    public partial class LinkNotes : UserControl, IViewModelContainer
    {
        #region Data Members
        private CommandBindingCollection _routedCommandBindings;
        #endregion Data Members
        #region Constructors
        public LinkNotes()
        {
            InitializeComponent();
            // Registers the Copy binding on the control so a Copy command routed to it reaches
            // ActionCopyAll.
            CommandBindings.AddRange(RoutedCommandBindings);
        }
        #endregion Constructors
        #region Properties
        public LinkNotesModel ViewModel => DataContext as LinkNotesModel;

        /// <summary>
        /// Returns the same object as ViewModel, typed as BaseViewModel for the IViewModelContainer
        /// contract.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as LinkNotesModel;

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Copy, ActionCopyAll, CanCopyAll),
                    };
                }
                return _routedCommandBindings;
            }
        }
        #endregion Properties
        #region Event Handlers

        private void ActionCopyAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;

            // Forwards the routed command's parameter unchanged to the view model command.
            ViewModel.CommandCopyAll.Execute(e.Parameter);
        }

        private void CanCopyAll(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without a view model CanExecute stays false and Copy is disabled.
            if (ViewModel == null) return;

            e.CanExecute = ViewModel.CommandCopyAll.CanExecute(e.Parameter);
        }

        /// <summary>
        /// Focusing the panel on a click makes routed commands such as Copy start from here; this
        /// takes effect only if the control is focusable.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Gives keyboard focus to the TextBox that raised Loaded as soon as it appears; any sender
        /// that is not a TextBox is ignored.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                textBox.Focus();
            }
        }
        #endregion Event Handlers
    }
}
