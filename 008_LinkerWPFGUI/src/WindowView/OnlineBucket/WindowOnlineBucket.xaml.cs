namespace Linker.WPFGUI.WindowView.OnlineBucket
{
    using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
    using WelmeLio.Core.WPFGUI.Interop;
    using Linker.WPFGUI.WindowViewModel.OnlineBucket;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// An implementation of a window.
    /// </summary>
    public partial class WindowOnlineBucket : Window
    {
        /// <summary>
        /// A collection bindings of build-in command bindings which are connected to the buttons.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        /// <summary>
        /// An initialised constructor of the <see cref="WindowOnlineBucket"/> class.
        /// </summary>
        public WindowOnlineBucket()
        {
            this.InitializeComponent();
            this.Loaded += this.WindowMain_Loaded;
            this.Closing += this.WindowView_Closing;
            this.Closed += this.WindowView_Closed;
            // The bindings must be added after InitializeComponent so the buttons declared in XAML
            // find the Close command routed to this window.
            this.CommandBindings.AddRange(this.RoutedCommandBindings);
        }

        /// <summary>
        /// Gets or sets the viewmodel, which is placed as the dataContext of the window.
        /// </summary>
        public WindowOnlineBucketModel ViewModel => (WindowOnlineBucketModel)this.DataContext;

        /// <summary>
        /// Gets or sets the command bindings, the can be triggered within the view model.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Built once on first access so repeated reads return the same collection that was
                // added to CommandBindings.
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

            // With no icon from the owner the system menu is hidden rather than showing a blank
            // icon.
            if (this.Icon is null)
            {
                IconHelper.HideSysMenu(this);
            }

            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // DialogResult is set from the view model before Close, so the caller of ShowDialog
            // receives the outcome the view model reports for the button parameter.
            this.DialogResult = this.ViewModel.CompleteOperation(e.Parameter as string);
            this.Close();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            // Leaving CanExecute at its default of false keeps the Close command disabled until a
            // view model is attached.
            if (this.ViewModel is null)
            {
                return;
            }

            e.CanExecute = this.ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            // The position is read on Loaded because the view model, and so its settings, is only
            // available once DataContext has been assigned.
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
        }

        private void WindowView_Closed(object sender, System.EventArgs e)
        {
            // The position is stored before the handlers are detached and Parameters is cleared,
            // since both later steps leave the view model less complete.
            new WindowPosition(this.ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);
            this.Loaded -= this.WindowMain_Loaded;
            this.Closing -= this.WindowView_Closing;
            this.Closed -= this.WindowView_Closed;
            this.ViewModel.Parameters = null;
        }

        private void NewRelay_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.ViewModel is null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    if (this.ViewModel.CommandBucketAdd.CanExecute(null))
                    {
                        this.ViewModel.CommandBucketAdd.Execute(null);
                    }

                    // Return is always marked handled, even when adding is not allowed, so the key
                    // does not reach a default button and close the dialog.
                    e.Handled = true;
                    break;
            }
        }

        private void NewShare_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.ViewModel is null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    if (this.ViewModel.CommandShareAdd.CanExecute(null))
                    {
                        this.ViewModel.CommandShareAdd.Execute(null);
                    }

                    e.Handled = true;
                    break;
            }
        }

        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The edit box gets focus and full selection as soon as its template appears, so
            // typing replaces the current value.
            if (sender is System.Windows.Controls.TextBox textBox)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.ViewModel is null)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Return:
                    // Return only commits when the edit is valid; otherwise the edit stays open
                    // and the key is still swallowed.
                    if (this.ViewModel.CanSaveEdit())
                    {
                        this.ViewModel.CloseEdit(true);
                    }

                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape always discards the edit and is handled so it does not also cancel
                    // the window.
                    this.ViewModel.CloseEdit(false);
                    e.Handled = true;
                    break;
            }
        }

        private void Editable_OnLostFocus(object sender, RoutedEventArgs e)
        {
        }
    }
}
