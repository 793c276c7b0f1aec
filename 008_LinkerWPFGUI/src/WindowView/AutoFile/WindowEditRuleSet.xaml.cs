/*
 * Ribbon dialog window whose closing, positioning and reordering are delegated to a
 * WindowEditRuleSetModel held in the DataContext. The Close routed command asks the view model
 * whether its parameter may complete, then lets the view model complete it, stores the result as
 * DialogResult and closes. Every close then passes through Closing, which the view model can veto.
 * The window position is loaded from view settings when the window loads and written back to the
 * same path once it has closed, and Ctrl+Up or Ctrl+Down is forwarded to the view model's move
 * command.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Fluent;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Interop;

namespace Linker.WPFGUI.WindowView.AutoFile
{
    public partial class WindowEditRuleSet : RibbonWindow
    {
        //--------------------------------
        // Commands
        //--------------------------------
        #region Commands
        private CommandBindingCollection _routedCommandBindings;
        #endregion

        //--------------------------------
        // Constructors
        //--------------------------------
        #region Constructors
        public WindowEditRuleSet()
        {
            InitializeComponent();

            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Registers the lazily built Close binding; a command parameter that is not a string
            // reaches the view model as null.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Inherit the main windows icon
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }

            // If neither the owner nor the window itself supplied an icon, the system menu is
            // hidden; the minimise and maximise boxes are hidden in either case.
            if (Icon == null)
            {
                IconHelper.HideSysMenu(this);
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            // These IconHelper calls sit in OnSourceInitialized because WPF raises it once the
            // native window handle exists.
            base.OnSourceInitialized(e);
        }
        #endregion

        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public WindowEditRuleSetModel ViewModel => (WindowEditRuleSetModel)DataContext;

        /// <summary>
        /// Routed Command Bindings for this Window.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings => _routedCommandBindings ?? (_routedCommandBindings =
                                                                     new CommandBindingCollection
                                                                     {
                                                                         new CommandBinding(ApplicationCommands.Close,
                                                                             ActionClose, CanClose)
                                                                     });

        #endregion

        //--------------------------------
        // Command Actions
        //--------------------------------
        #region Command Actions

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been opened with ShowDialog, and it
            // starts the close itself; Closing still runs, so ConfirmClose can refuse.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);
            Close();
        }

        #endregion

        //--------------------------------
        // Can Execute
        //--------------------------------
        #region Can Execute

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute defaults to false, so the command stays disabled until a view model is
            // attached.
            if (ViewModel == null)
                return;

            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        #endregion

        //--------------------------------
        // Event Handlers
        //--------------------------------
        #region Event Handlers

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads from the Position path under the view model's view settings, the same path
            // WindowView_Closed writes to, so the two must change together.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position"))
                .SettingsToWindow(this);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
            // Any close, including the one ActionClose starts, is cancelled when ConfirmClose
            // returns false.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            // Saves the final size and position after the close has gone through, so a vetoed
            // close writes nothing.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position"))
                .WindowToSettings(this);

            // Unhooks the three handlers the constructor attached; no further lifetime events
            // follow Closed.
            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }

        #endregion

        /// <summary>
        /// Turns Ctrl+Up and Ctrl+Down into move commands with the parameter "up" or "down" and
        /// marks the key handled so the focused control does not act on it as well.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var modifier = Keyboard.Modifiers;

            // The mask test ignores extra modifiers, so Ctrl+Shift+Up still moves up, while a
            // plain Up returns here untouched.
            if ((modifier & ModifierKeys.Control) != ModifierKeys.Control)
                return;

            switch (e.Key)
            {
                case Key.Up:
                    ViewModel.CommandMove.Execute("up");
                    e.Handled = true;
                    break;
                case Key.Down:
                    ViewModel.CommandMove.Execute("down");
                    e.Handled = true;
                    break;
            }
        }
    }
}
