/*
 * Handles the clipboard, selection and link-editing routed commands for the link list by
 * forwarding each one to the matching command on its CenterLinkListModel data context. The
 * constructor builds the binding table once through RoutedCommandBindings and attaches it to the
 * control. Each binding pairs an Action handler, which runs the view-model command, with a Can
 * handler, which asks that same command whether it is enabled. Mouse presses take keyboard focus
 * so these bindings sit on the command route, and list selection changes are pushed into the view
 * model's Links collection.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Linker.Storage.Contract.Model.Composite;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    public partial class CenterLinkList : IViewModelContainer
    {
        /// <summary>
        /// Backing store for RoutedCommandBindings; stays null until the property is first read,
        /// which the constructor does.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        public CenterLinkList()
        {
            InitializeComponent();

            // Registers the bindings on the control itself, so a routed command raised from this
            // control or any element inside it reaches these handlers while bubbling up; commands
            // not listed here keep bubbling to ancestors.
            CommandBindings.AddRange(RoutedCommandBindings);

        }


        /// <summary>
        /// Direct cast: a null DataContext gives null, and a DataContext of any other type throws
        /// InvalidCastException on access.
        /// </summary>
        public CenterLinkListModel ViewModel => (CenterLinkListModel)DataContext;
        /// <summary>
        /// Soft cast for the IViewModelContainer contract: any DataContext that is not a
        /// CenterLinkListModel gives null instead of throwing.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as CenterLinkListModel;


        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // Built lazily and then cached, so every read returns the same collection instance
                // that the constructor added.
                if (_routedCommandBindings == null)
                {
                    // Seventeen bindings, each pairing a command with an Action handler and a Can
                    // handler; several local commands map to view-model commands with different
                    // names, such as EditItem to CommandEditItem and MakeLinkSiteLink to
                    // CommandMakeSiteLink.
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Cut, ActionCut, CanCut),
                        new CommandBinding(ApplicationCommands.Copy, ActionCopy, CanCopy),
                        new CommandBinding(ApplicationCommands.Paste, ActionPaste, CanPaste),
                        new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
                        new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),
                        new CommandBinding(LocalCommands.AddLink, ActionAddLink, CanAddLink),
                        new CommandBinding(LocalCommands.EditItem, ActionEditLink, CanEditLink),
                        new CommandBinding(LocalCommands.DeleteItem, ActionDeleteLinks, CanDeleteLinks),
                        new CommandBinding(LocalCommands.DeleteContent, ActionDeleteContent, CanDeleteContent),
                        new CommandBinding(LocalCommands.MakeLinkSiteLink, ActionMakeLinkSiteLink, CanMakeLinkSiteLink),
                        new CommandBinding(LocalCommands.MakeLinkOnlineLink, ActionMakeLinkOnlineLink, CanMakeLinkOnlineLink),
                        new CommandBinding(LocalCommands.AddLinkSiteLink, ActionAddLinkSiteLink, CanAddLinkSiteLink),
                        new CommandBinding(LocalCommands.AddLinkOnlineLink, ActionAddLinkOnlineLink, CanAddLinkOnlineLink),
                        new CommandBinding(LocalCommands.AddLinksToFolder, ActionAddLinksToFolder, CanAddLinksToFolder),
                        new CommandBinding(LocalCommands.MoveLinksToFolder, ActionMoveLinksToFolder, CanMoveLinksToFolder),
                        new CommandBinding(LocalCommands.AddLinksToConstruct, ActionAddLinksToConstruct, CanAddLinksToConstruct),
                        new CommandBinding(LocalCommands.MoveLinksToConstruct, ActionMoveLinksToConstruct, CanMoveLinksToConstruct)
                    };

                }

                return _routedCommandBindings;
            }
        }

        // Begin routed actions
        private void ActionCut(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the routed command's parameter unchanged to the view model's command; every
            // Action handler below follows this one-line pattern with its own view-model command.
            ViewModel.CommandCut.Execute(e.Parameter);
        }
        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no view model yet the handler returns without setting CanExecute, which stays
            // false, so the command shows as disabled; every Can handler below uses this guard.
            if (ViewModel == null)
            {
                return;
            }

            // The enabled state is decided entirely by the view-model command, for the same
            // parameter the Action handler will receive.
            e.CanExecute = ViewModel.CommandCut.CanExecute(e.Parameter);
        }

        private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandCopy.Execute(e.Parameter);
        }
        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
        }

        private void ActionPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandPaste.Execute(e.Parameter);
        }
        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandPaste.CanExecute(e.Parameter);
        }

        private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandSelectAll.Execute(e.Parameter);
        }
        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
        }

        private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandSelectNone.Execute(e.Parameter);
        }
        private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
        }

        private void ActionAddLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddLink.Execute(e.Parameter);
        }
        private void CanAddLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAddLink.CanExecute(e.Parameter);
        }

        private void ActionEditLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandEditItem.Execute(e.Parameter);
        }
        private void CanEditLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandEditItem.CanExecute(e.Parameter);
        }

        private void ActionDeleteLinks(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandDeleteItem.Execute(e.Parameter);
        }
        private void CanDeleteLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandDeleteItem.CanExecute(e.Parameter);
        }

        private void ActionDeleteContent(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandDeleteContent.Execute(e.Parameter);
        }
        private void CanDeleteContent(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandDeleteContent.CanExecute(e.Parameter);
        }

        private void ActionMakeLinkSiteLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMakeSiteLink.Execute(e.Parameter);
        }
        private void CanMakeLinkSiteLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMakeSiteLink.CanExecute(e.Parameter);
        }

        private void ActionMakeLinkOnlineLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMakeOnlineLink.Execute(e.Parameter);
        }
        private void CanMakeLinkOnlineLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMakeOnlineLink.CanExecute(e.Parameter);
        }
        private void ActionAddLinkSiteLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddSiteLink.Execute(e.Parameter);
        }
        private void CanAddLinkSiteLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAddSiteLink.CanExecute(e.Parameter);
        }

        private void ActionAddLinkOnlineLink(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddOnlineLink.Execute(e.Parameter);
        }
        private void CanAddLinkOnlineLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAddOnlineLink.CanExecute(e.Parameter);
        }

        private void ActionAddLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddToFolder.Execute(e.Parameter);
        }
        private void CanAddLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAddToFolder.CanExecute(e.Parameter);
        }

        private void ActionMoveLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMoveToFolder.Execute(e.Parameter);
        }
        private void CanMoveLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMoveToFolder.CanExecute(e.Parameter);
        }

        private void ActionAddLinksToConstruct(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandAddToConstruct.Execute(e.Parameter);
        }
        private void CanAddLinksToConstruct(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandAddToConstruct.CanExecute(e.Parameter);
        }

        private void ActionMoveLinksToConstruct(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandMoveToConstruct.Execute(e.Parameter);
        }
        private void CanMoveLinksToConstruct(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            e.CanExecute = ViewModel.CommandMoveToConstruct.CanExecute(e.Parameter);
        }
        // End routed actions


        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Taking keyboard focus on a press inside the control makes it the start of the
            // command route, so keyboard shortcuts such as Copy and Paste reach this control's
            // bindings rather than those of a panel that held focus before.
            Focus();
            base.OnMouseDown(e);
        }

        private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click moves focus to the list that was clicked, so routed commands issued
            // next are routed from that list.
            if (sender is ListBox sendingList)
            {
                sendingList.Focus();
                // Marking the tunnelling preview event handled stops the press from reaching the
                // list items, so a right click does not change which links are selected.
                e.Handled = true;
            }
        }
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only ListBox senders are handled; the Cast calls assume every added and removed item
            // is a LinkViewIcon and throw otherwise.
            if (sender is ListBox list)
            {
                //The selection is updating many times, even when the user makes a single selection, this strategy will clean up anything that is no longer selected.
                ViewModel.Links.UpdateVirtualisedItems(e.AddedItems.Cast<LinkViewIcon>().Select(i => i.Model), e.RemovedItems.Cast<LinkViewIcon>().Select(i=>i.Model));
                // This branch catches a shrink of a multi-selection with no new item, for example
                // three links selected and a plain click on one of them: AddedItems is empty and
                // RemovedItems holds two, so 0 == 0 and 2 > 1 both hold.
                if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
                {
                    // Hands the view model the models still selected after the change, one in the
                    // example, together with false; this set is read from the list itself rather
                    // than from the event arguments.
                    ViewModel.Links.UpdateItemsNotIn(list.SelectedItems.Cast<LinkViewIcon>().Select(i=>i.Model), false);
                }
            }
        }
    }
}
