/*
 * Code-behind for the external export window. It sends the Close command to a
 * WindowExportExternalModel taken from DataContext and keeps the window's placement in view
 * settings. CanCompleteOperation enables or disables Close. ActionClose turns CompleteOperation's
 * answer into the dialog result and closes the window. Loaded restores the position from the
 * "Position" settings path, and Closed writes it back there. Closed then detaches the handlers and
 * drops the model's Parameters.
 */
namespace Linker.WPFGUI.WindowView.Export
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Linker.WPFGUI.WindowViewModel.Export;
    using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
    using WelmeLio.Core.WPFGUI.Interop;

    /// <summary>
    ///     Interaction logic for WindowExportExternal.xaml.
    /// </summary>
    public partial class WindowExportExternal
        : Window
    {
        #region Fields

        /// <summary>
        /// Created lazily on the first read of RoutedCommandBindings; later reads return the same
        /// instance.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="WindowExportExternal"/> class.
        /// </summary>
        public WindowExportExternal()
        {
            this.InitializeComponent();

            this.Loaded += this.WindowMain_Loaded;
            this.Closing += this.WindowView_Closing;
            this.Closed += this.WindowView_Closed;

            // Reading the property here builds the single Close binding before AddRange places it
            // in the window's CommandBindings.
            this.CommandBindings.AddRange(this.RoutedCommandBindings);
        }

        #endregion
        
        #region Methods

        /// <inheritdoc />
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // A window with an owner uses the owner's icon. Without an owner, any icon set
            // beforehand stays.
            if (this.Owner != null)
            {
                this.Icon = this.Owner.Icon;
            }

            if (this.Icon == null)
            {
                // Called only when no icon is present after the owner check.
                IconHelper.HideSysMenu(this);
            }

            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is passed as a string or null. The window closes whatever
            // CompleteOperation returns, with that value as the dialog result.
            this.DialogResult = this.ViewModel.CompleteOperation(e.Parameter as string);
            this.Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                // CanExecute keeps its default false while no view model is attached, so Close
                // cannot run.
                return;
            }

            e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this);
        }

        /// <summary>
        /// It leaves e.Cancel untouched, so nothing here prevents the window from closing.
        /// </summary>
        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            // Saved before Parameters is cleared, under the path that WindowMain_Loaded reads
            // from.
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);

            this.Loaded -= this.WindowMain_Loaded;
            this.Closing -= this.WindowView_Closing;
            this.Closed -= this.WindowView_Closed;

            // Only Parameters is reset here; the model itself remains the DataContext.
            this.ViewModel.Parameters = null;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any modifier combination that includes Control passes this test, not only Control
            // alone.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                        // Stopping the event during tunnelling means child controls never see
                        // Ctrl+Up or Ctrl+Down.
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
        public WindowExportExternalModel ViewModel => (WindowExportExternalModel)this.DataContext;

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
