/*
 * Dialog window whose Close routed command is allowed and completed by a WindowFileRecoverModel in
 * the DataContext. CanClose passes the command parameter, as a string or null, to
 * CanCompleteOperation. ActionClose stores the result of CompleteOperation as DialogResult and
 * then closes. When the window source is initialised it takes the owner's icon and trims the
 * title-bar buttons, and after closing it unhooks its own handlers.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Linker.WPFGUI.WindowViewModel.FileRecover;
using WelmeLio.Core.WPFGUI.Interop;

namespace Linker.WPFGUI.WindowView.FileRecover
{
    public partial class WindowFileRecover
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
        public WindowFileRecover()
        {
            InitializeComponent();

            // The Closing handler has an empty body, so nothing in this code ever cancels a close.
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;

            // Adds the single Close binding, which is built on first access and reused afterwards.
            CommandBindings.AddRange(RoutedCommandBindings);
        }
        #endregion

        //--------------------------------
        // Window Events
        //--------------------------------
        #region Window Events

        protected override void OnSourceInitialized(EventArgs e)
        {
            // Inherit the main windows icon
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }

            // With no icon from the owner or from the window itself, the system menu is hidden;
            // the minimise and maximise boxes are always hidden.
            if (Icon == null)
            {
                IconHelper.HideSysMenu(this);
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);

            base.OnSourceInitialized(e);
        }

        #endregion

        //--------------------------------
        // Properties
        //--------------------------------
        #region Properties

        public WindowFileRecoverModel ViewModel => (WindowFileRecoverModel) DataContext;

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
            // DialogResult can only be set on a window shown with ShowDialog; the value comes from
            // the view model's completion of the given parameter.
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
            // CanExecute keeps its default of false until a view model is present.
            if (ViewModel == null)
                return;

            e.CanExecute = ViewModel.CanCompleteOperation(e.Parameter as string);
        }

        #endregion

        //--------------------------------
        // Event Handlers
        //--------------------------------
        #region Event Handlers

        private void WindowView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            // Removes the two handlers attached in the constructor; this window never subscribes
            // to Loaded.
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }

        #endregion
    }
}
