/*
 * Code-behind for an import dialog whose Close command and window position are driven by a
 * WindowImportExternalModel in DataContext. Construction wires lifecycle handlers and the Close
 * binding. Loaded reads the saved position, and Closed writes it back, detaches the handlers and
 * clears the view model's Parameters. A preview key handler stops Ctrl+Up and Ctrl+Down from
 * reaching child controls.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.WPFGUI.Interop;
using Linker.WPFGUI.WindowViewModel.Import;

namespace Linker.WPFGUI.WindowView.Import
{
    /// <summary>
    /// Interaction logic for WindowImportExternal.xaml
    /// </summary>
    public partial class WindowImportExternal : Window
    {
        #region Data Members
        /// <summary>
        /// Lazily filled by RoutedCommandBindings; after the first read it always holds the same
        /// collection with one Close binding.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;
        #endregion Data Members
        #region Constructors
        public WindowImportExternal()
        {
            InitializeComponent();
            // Insert code required on object creation below this point.
            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Registers the Close binding on the window itself, so Close commands from its buttons
            // or menus route to ActionClose and CanClose.
            CommandBindings.AddRange(RoutedCommandBindings);

        }

        /// <summary>
        /// Called once the HWND exists. The owner's icon is copied when there is an owner, a window
        /// left without an icon loses its system menu, and minimize and maximize are hidden in
        /// every case.
        /// </summary>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }

            if (Icon == null) IconHelper.HideSysMenu(this);

            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }
        #endregion Constructors
        #region Properties
        /// <summary>
        /// Explicit cast that throws InvalidCastException for a DataContext of another type and
        /// yields null when DataContext is null.
        /// </summary>
        public WindowImportExternalModel ViewModel => (WindowImportExternalModel)DataContext;
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
                    };
                }
                return _routedCommandBindings;
            }
        }
        #endregion Properties
        #region Event Handlers

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is taken as a string, so non-strings are passed as null. The bool
            // result of CompleteOperation is what ShowDialog returns.
            DialogResult = ViewModel.CompleteOperation(e.Parameter as string);

            Close();

        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // A missing view model leaves CanExecute false, which keeps the Close command
            // disabled.
            if (ViewModel == null) return;

            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            //I don't use a splitter position as their area isn't defined. I instead hand off the value to the window
            WindowPosition windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));

            // Position data lives under the "Position" path of the view settings, the same path
            // used when the window closes.
            windowPosition.SettingsToWindow(this);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {

        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            WindowPosition windowPosition = new WindowPosition(ViewModel.ViewSettings.AddPath("Position"));

            windowPosition.WindowToSettings(this);

            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;

            //Ah the joys of garbage collection. We want to clear the parameter seen below to ensure the garbage collection ceases
            ViewModel.Parameters = null;

        }
        #endregion Event Handlers

        /// <summary>
        /// Because PreviewKeyDown tunnels, handling Ctrl+Up and Ctrl+Down here hides them from
        /// child controls. All other key combinations fall through untouched.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ModifierKeys mk = Keyboard.Modifiers;
            // Masks the modifier flags, so Ctrl combined with Shift or Alt still passes this test;
            // for example Ctrl+Alt+Down is swallowed.
            if ((mk & ModifierKeys.Control) != ModifierKeys.Control) return;
            switch (e.Key)
            {
                // Up and Down end the same way, returning or breaking with Handled set to true.
                case Key.Up:
                    e.Handled = true;
                    return;
                case Key.Down:
                    e.Handled = true;
                    break;
            }
        }
    }
}
