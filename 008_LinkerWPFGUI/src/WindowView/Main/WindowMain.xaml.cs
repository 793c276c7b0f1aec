/*
 * Code-behind for the main ribbon window that turns routed commands into calls on the
 * WindowMainModel held in DataContext. A lazily built CommandBindingCollection pairs each
 * application, local and core command with an Execute handler and, for most, a CanExecute handler,
 * and each pair forwards to the matching view-model command. Window events tie in the view model's
 * settings and close confirmation: Loaded restores the saved position, Closing asks the view model
 * whether to close, and Closed saves the position and detaches bindings and handlers. Closing a
 * document also sweeps other main windows that hold no document.
 */
using Fluent;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.WindowViewModel.Main;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowView.Main
{
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : RibbonWindow, IBannerWindow, IViewModelContainer
    {
        /// <summary>
        /// Built once by RoutedCommandBindings; later reads return the same collection.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        public WindowMain()
            : base()
        {
            InitializeComponent();

            Loaded += WindowMain_Loaded;
            Closing += WindowView_Closing;
            Closed += WindowView_Closed;
            // Merging the bindings into the window lets ribbon buttons, menus and key gestures
            // inside it reach these handlers by command routing.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        public void Connect(int connectionId, object target)
        {
        }

        public WindowMainModel ViewModel
        {
            // A direct cast: null for a null DataContext, an exception for a DataContext of
            // another type; the handlers below guard only against null.
            get {return (WindowMainModel)DataContext;}
        }

        public BaseViewModel LocalViewModel
        {
            // Returns null, rather than throwing, when DataContext is not a WindowMainModel.
            get { return DataContext as WindowMainModel; }
        }

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Bindings given no CanExecute handler (New, Open, About, CheckVersion,
                // ManageLicenses, Exit) are treated by WPF as always executable wherever the
                // binding is reached.
                return _routedCommandBindings ??= new CommandBindingCollection()
                {
                    new CommandBinding(ApplicationCommands.New, ActionNew),
                    new CommandBinding(ApplicationCommands.Open, ActionOpen),
                    new CommandBinding(ApplicationCommands.Close, ActionClose, CanClose),
                    new CommandBinding(ApplicationCommands.Find, ActionFind, CanFind),

                    new CommandBinding(LocalCommands.AddTag, ActionAddTagNew, CanAddTagNew),

                    new CommandBinding(LocalCommands.StartCheckLinks, ActionCheckLinks, CanCheckLinks),
                    new CommandBinding(LocalCommands.StartFetchIcons, ActionFetchIcons, CanFetchIcons),
                    new CommandBinding(LocalCommands.StartAutoFileLinks, ActionAutoFileLinks, CanAutoFileLinks),
                    new CommandBinding(LocalCommands.StartSync, ActionSync, CanSync),

                    new CommandBinding(LocalCommands.ShowSourcePanel, ActionShowSourcePanel, CanShowSourcePanel),
                    new CommandBinding(LocalCommands.ShowUtilityPanel, ActionShowUtilityPanel, CanActionShowUtilityPanel),
                    new CommandBinding(LocalCommands.ShowLinkPanel, ActionShowLinkPanel, CanShowLinkPanel),

                    new CommandBinding(LocalCommands.ShowEditAutoFile, ActionShowEditAutoFile, CanShowEditAutoFile),

                    new CommandBinding(LocalCommands.ShowExportExternal, ActionShowExportExternal, CanShowExportExternal),

                    new CommandBinding(LocalCommands.ShowImportExchange, ActionShowImportExchange, CanShowImportExchange),
                    new CommandBinding(LocalCommands.ShowImportExternal, ActionShowImportExternal, CanShowImportExternal),
                    new CommandBinding(LocalCommands.ShowImportSite, ActionShowImportSite, CanShowImportSite),

                    new CommandBinding(CoreCommands.Options, ActionShowOptions, CanShowOptions),

                    new CommandBinding(CoreCommands.About, ActionAbout),
                    new CommandBinding(CoreCommands.CheckLicense, ActionCheckLicense, CanCheckLicense),
                    new CommandBinding(CoreCommands.CheckVersion, ActionCheckVersion),
                    new CommandBinding(CoreCommands.ManageLicenses, ActionManageLicenses),

                    new CommandBinding(CoreCommands.Exit, ActionExit),
                };
            }
        }

        private void ActionNew(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandNew.Execute(e.Parameter);
        }

        private void ActionOpen(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandOpen.Execute(e.Parameter);
        }

        private void ActionClose(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a view model there is nothing to close, so the sweep of other windows is
            // skipped too.
            if (ViewModel == null)
            {
                return;
            }

            ViewModel.CommandClose.Execute(e.Parameter);
            // Runs after the close command, so windows emptied by it are checked with their
            // current HaveDocument state.
            CloseEmptyWindows();
        }

        private void CanClose(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                // CanExecute defaults to false, so returning early here leaves the command
                // disabled while there is no view model.
                return;
            }

            e.CanExecute = ViewModel.CommandClose.CanExecute(e.Parameter);
        }

        private void ActionFind(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Find ignores the command parameter and always opens the source panel on its Filter
            // page.
            ViewModel.CommandShowSourcePanel.Execute(SourcePage.Filter);
        }

        private void CanFind(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Enablement is checked with the same Filter argument that ActionFind passes, so the
            // two stay in step.
            e.CanExecute = ViewModel.CommandShowSourcePanel.CanExecute(SourcePage.Filter);
        }

        private void ActionAddTagNew(object sender, ExecutedRoutedEventArgs e)
        {
            // Adding a tag goes through the view model's CommandAddTagShowLinkPanel, passing the
            // routed parameter on.
            ViewModel.CommandAddTagShowLinkPanel.Execute(e.Parameter);
        }

        private void CanAddTagNew(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.CommandAddTagShowLinkPanel.CanExecute(e.Parameter);
        }

        private void ActionCheckLinks(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed parameter, usually the source's CommandParameter, is passed to the
            // view-model command unchanged, as in the handlers that follow.
            ViewModel?.CommandCheckLinks.Execute(e.Parameter);
        }

        private void CanCheckLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Enablement mirrors the view-model command's CanExecute for the same parameter, so
            // ribbon buttons grey out together with it.
            e.CanExecute = ViewModel.CommandCheckLinks.CanExecute(e.Parameter);
        }

        private void ActionFetchIcons(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandFetchIcons.Execute(e.Parameter);
        }

        private void CanFetchIcons(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandFetchIcons.CanExecute(e.Parameter);
        }

        private void ActionAutoFileLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandAutoFileLinks.Execute(e.Parameter);
        }

        private void CanAutoFileLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAutoFileLinks.CanExecute(e.Parameter);
        }

        private void ActionSync(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandSync.Execute(e.Parameter);
        }

        private void CanSync(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandSync.CanExecute(e.Parameter);
        }

        private void ActionShowSourcePanel(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowSourcePanel.Execute(e.Parameter);
        }

        private void CanShowSourcePanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowSourcePanel.CanExecute(e.Parameter);
        }

        private void ActionShowUtilityPanel(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowUtilityPanel.Execute(e.Parameter);
        }

        /// <summary>
        /// Paired with ActionShowUtilityPanel in the binding list despite the different naming.
        /// </summary>
        private void CanActionShowUtilityPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowUtilityPanel.CanExecute(e.Parameter);
        }

        private void ActionShowLinkPanel(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowLinkPanel.Execute(e.Parameter);
        }

        private void CanShowLinkPanel(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowLinkPanel.CanExecute(e.Parameter);
        }

        private void ActionShowEditAutoFile(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowEditAutoFile.Execute(e.Parameter);
        }

        private void CanShowEditAutoFile(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowEditAutoFile.CanExecute(e.Parameter);
        }

        private void ActionShowExportExternal(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowExportExternal.Execute(e.Parameter);
        }

        private void CanShowExportExternal(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowExportExternal.CanExecute(e.Parameter);
        }

        private void ActionShowImportExchange(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowImportExchange.Execute(e.Parameter);
        }

        private void CanShowImportExchange(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowImportExchange.CanExecute(e.Parameter);
        }

        private void ActionShowImportExternal(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowImportExternal.Execute(e.Parameter);
        }

        private void CanShowImportExternal(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowImportExternal.CanExecute(e.Parameter);
        }

        private void ActionShowImportSite(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowImportSite.Execute(e.Parameter);
        }

        private void CanShowImportSite(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            
            e.CanExecute = ViewModel.CommandShowImportSite.CanExecute(e.Parameter);
        }

        private void ActionShowOptions(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel?.CommandShowOptions.Execute(e.Parameter);
        }

        private void CanShowOptions(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandShowOptions.CanExecute(e.Parameter);
        }

        private void ActionAbout(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel?.CommandAbout.Execute(e.Parameter);
        }
        private void ActionCheckLicense(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel?.CommandCheckLicense.Execute(e.Parameter);
        }

        private void CanCheckLicense(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandCheckLicense.CanExecute(e.Parameter);
        }

        private void ActionCheckVersion(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel?.CommandCheckVersion.Execute(e.Parameter);
        }



        private void ActionManageLicenses(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            ViewModel?.CommandManageLicenses.Execute(e.Parameter);
        }

        private void ActionExit(object sender, ExecutedRoutedEventArgs e)
        {
            // Ends the whole application, not just this window, so every open main window goes
            // with it.
            Application.Current.Shutdown();
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Reads the "Position" entry under the view model's view settings; the handler has no
            // null check, so DataContext must hold the view model by the time Loaded fires.
            WindowPosition position = new(ViewModel.ViewSettings.AddPath("Position"));
            position.SettingsToWindow(this);
        }

        private void WindowView_Closing(object sender, CancelEventArgs e)
        {
            // If ConfirmClose returns false the close is cancelled and the window stays open.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        private void WindowView_Closed(object sender, EventArgs e)
        {
            // Writes to the same "Position" path that WindowMain_Loaded reads, so the next window
            // opened from these settings reappears at this size and place.
            WindowPosition position = new(ViewModel.ViewSettings.AddPath("Position"));
            position.WindowToSettings(this);

            // Removing the bindings and the three event handlers stops routed commands and window
            // events from reaching this closed window's handlers.
            CommandBindings.Clear();

            Loaded -= WindowMain_Loaded;
            Closing -= WindowView_Closing;
            Closed -= WindowView_Closed;
        }
        private void RecentFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Closes the application menu's drop-down once a recent-file button is clicked, so it
            // does not stay open over the window.
            applicationMenu.IsDropDownOpen = false;
        }

        private void CloseEmptyWindows()
        {
            // Every other WindowMain whose view model is null or reports no document is closed;
            // windows of other types and this window are skipped.
            foreach (var window in Application.Current.Windows)
            {
                WindowMain subWindow = window as WindowMain;
                if (subWindow == null)
                {
                    continue;
                }

                if (subWindow == this)
                {
                    continue;
                }

                // "!= true" treats both a null view model and HaveDocument false as empty; for
                // example with this window A, B holding a document and C empty, only C is closed.
                if (subWindow.ViewModel?.HaveDocument != true)
                {
                    subWindow.Close();
                }
            }
        }
    }
}
