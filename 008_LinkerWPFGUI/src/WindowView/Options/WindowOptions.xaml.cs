/*
 * Code-behind for the options window. It passes the Close command to a WindowOptionsModel held in
 * DataContext and keeps the window's position in view settings. CanCompleteOperation governs
 * whether Close is available. ActionClose sets the dialog result from CompleteOperation and
 * closes. During Closing, ConfirmClose may cancel, and the dialog result is then derived from the
 * number of changes in Parameters. Loaded and Closed read and write the position under the same
 * "Position" path.
 */
namespace Linker.WPFGUI.WindowView.Options
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Linker.WPFGUI.WindowViewModel.Options;
    using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
    using WelmeLio.Core.WPFGUI.Interop;

    /// <summary>
    ///     Interaction logic for WindowOptions.xaml.
    /// </summary>
    public partial class WindowOptions
        : Window
    {
        #region Fields

        /// <summary>
        /// Holds the Close binding after its first creation so it is not built twice.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="WindowOptions"/> class.
        /// </summary>
        public WindowOptions()
        {
            this.InitializeComponent();

            this.Loaded += this.WindowMain_Loaded;
            this.Closing += this.WindowView_Closing;
            this.Closed += this.WindowView_Closed;

            // The getter constructs the binding on first use; copying it into CommandBindings lets
            // this window answer ApplicationCommands.Close.
            this.CommandBindings.AddRange(this.RoutedCommandBindings);
        }

        #endregion
        
        #region Methods

        /// <inheritdoc />
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            if (this.Owner != null)
            {
                // Executed after the native window exists. An owned window copies its owner's
                // icon.
                this.Icon = this.Owner.Icon;
            }

            if (this.Icon == null)
            {
                // Applies only when the window has no icon after taking the owner's.
                IconHelper.HideSysMenu(this);
            }

            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string parameter arrives as null. CompleteOperation's boolean becomes the
            // dialog result before the window closes.
            this.DialogResult = this.ViewModel.CompleteOperation(e.Parameter as string);
            this.Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                // With no view model yet, CanExecute stays false, so Close is disabled.
                return;
            }

            e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
            // Cancels the close whenever ConfirmClose reports false.
            e.Cancel = !this.ViewModel.ConfirmClose();
            // This runs whether or not the close was just cancelled. The result is true only when
            // TotalChangeCount is above zero. A null Parameters makes the lifted comparison false;
            // for example, 3 changes give true, while 0 changes or null give false.
            this.DialogResult = this.ViewModel?.Parameters?.TotalChangeCount > 0;
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            // Written under the path WindowMain_Loaded restores from, so the next opening reuses
            // this size and placement.
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            // Each subscription made in the constructor is undone here.
            this.Loaded -= this.WindowMain_Loaded;
            this.Closing -= this.WindowView_Closing;
            this.Closed -= this.WindowView_Closed;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Also true when Shift or Alt is held along with Control.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                        // Handling the key in the preview phase keeps Ctrl+Up and Ctrl+Down from
                        // the focused control.
                        e.Handled = true;
                        break;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the viewmodel.
        /// </summary>
        /// <value>The viewmodel.</value>
        public WindowOptionsModel ViewModel => (WindowOptionsModel)this.DataContext;

        /// <summary>
        ///     Gets the routed command bindings.
        /// </summary>
        /// <value>The routed command bindings.</value>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                {
                    _routedCommandBindings = new CommandBindingCollection
                                             {
                                                 new CommandBinding(
                                                     ApplicationCommands.Close,
                                                     this.ActionClose,
                                                     this.CanClose)
                                             };
                }

                return _routedCommandBindings;
            }
        }

        #endregion
    }
}
