using WelmeLio.Core.WPFGUI.Messages;

namespace Linker.WPFGUI.WindowView.OnlineLogin
{
    using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
    using WelmeLio.Core.WPFGUI.Interop;
    using Linker.WPFGUI.WindowViewModel.OnlineLogin;
    using WelmeLio.Core.Architecture.ZoneManager;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// An implementation of a window.
    /// </summary>
    public partial class WindowOnlineLogin : Window
    {
        /// <summary>
        /// A collection bindings of build-in command bindings which are connected to the buttons.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        /// <summary>
        /// An initialised constructor of the <see cref="WindowOnlineLogin"/> class.
        /// </summary>
        public WindowOnlineLogin()
        {
            this.InitializeComponent();
            this.Loaded += this.WindowMain_Loaded;
            this.Closing += this.WindowView_Closing;
            this.Closed += this.WindowView_Closed;
            // DataContextChanged is needed because a PasswordBox cannot bind its Password, so the
            // initial value is pushed by hand.
            this.DataContextChanged += this.WindowOnlineLogin_DataContextChanged;
            this.CommandBindings.AddRange(this.RoutedCommandBindings);
            // The view model asks this window to close through the mediator rather than holding a
            // reference to it.
            ZoneApplication.Current.Mediator.Register<MsgCloseView>(this, this.MsgCloseView_Handler);
        }

        /// <summary>
        /// Gets or sets the viewmodel, which is placed as the dataContext of the window.
        /// </summary>
        public WindowOnlineLoginModel ViewModel => (WindowOnlineLoginModel)this.DataContext;

        /// <summary>
        /// Gets or sets the command bindings, the can be triggered within the view model.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (this._routedCommandBindings is null)
                {
                    this._routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Close, this.ActionClose, this.CanClose)
                    };
                }

                return this._routedCommandBindings;
            }
        }

        /// <summary>
        /// Invoked whenever the effective value of any dependency property on this <see cref="FrameworkElement"/>
        /// has been updated. The specific dependency property that changed is reported in the event data.
        /// </summary>
        /// <param name="e">Event data that will contain the dependency property identifier of interest, the property metadata for the type,
        /// and old and new values.</param>
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            // Change the icon of the dialog to be the same as the owner.
            if (this.Owner != null)
            {
                this.Icon = this.Owner.Icon;
            }

            if (this.Icon is null)
            {
                IconHelper.HideSysMenu(this);
            }

            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // No result is set here; closing runs through WindowView_Closing, which asks the view
            // model for the outcome.
            this.Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.ViewModel is null)
            {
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
            if (this.ViewModel is null)
            {
                return;
            }

            // Every close, including the title bar button, is routed through the view model with
            // the parameter "X"; if it refuses, the close is cancelled and the window stays open.
            if (this.ViewModel.CanCompleteOperation("X"))
            {
                // DialogResult can only be set on a window shown as a dialog, so this path assumes
                // ShowDialog was used.
                this.DialogResult = this.ViewModel.CompleteOperation("X");
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);
            this.Loaded -= this.WindowMain_Loaded;
            this.Closing -= this.WindowView_Closing;
            this.Closed -= this.WindowView_Closed;
            // All handlers attached in the constructor are detached so the closed window holds no
            // event links to itself.
            this.DataContextChanged -= this.WindowOnlineLogin_DataContextChanged;
            this.ViewModel.Parameters = null;
        }

        private void WindowOnlineLogin_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Copies the view model password into the box when a new view model arrives, the
                // reverse of PasswordBox_PasswordChanged.
                this.pwbPassword.Password = this.ViewModel.Password;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // Keeps the view model password in step with each keystroke, since there is no
                // binding to do it.
                this.ViewModel.Password = this.pwbPassword.Password;
            }
        }

        private bool MsgCloseView_Handler(object sender, MsgCloseView message)
        {
            // Only messages sent by this window's own view model close it; returning false leaves
            // the message for other windows.
            if (sender == this.ViewModel)
            {
                // DialogResult is set before Close, so the Closing handler then asks the view
                // model again with "X" and may replace or block this result.
                this.DialogResult = message.Result;
                this.Close();
                return true;
            }

            return false;
        }
    }
}
