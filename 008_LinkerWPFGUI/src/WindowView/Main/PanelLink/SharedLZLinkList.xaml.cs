/*
 * Hosts a link list bound to a SharedLZLinkListModel in DataContext and forwards eleven routed
 * commands to it. They are cut, copy and paste, select all and none, and the add, edit, delete,
 * delete-content, add-to-folder and move-to-folder link commands. The bindings are created once
 * and added to this control in the constructor, so they run when a command routes through it, and
 * clicking the control focuses it to put it on that route. ListBox selection changes are mirrored
 * into ViewModel.Links by passing the Model of each added and removed LinkViewIcon.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System.Linq;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Linker.WPFGUI.WindowView.Main.PanelLink;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using mshtml;

namespace Linker.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Interaction logic for SharedLZLinkList.xaml
    /// </summary>
    public partial class SharedLZLinkList : UserControl, IViewModelContainer
    {
        /// <summary>
        /// Created on the first access to RoutedCommandBindings, then reused.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;
        #region CommandBindings
        /// <summary>
        /// Names differ along the way: LocalCommands.AddLinksToFolder runs CommandAddToLocation,
        /// MoveLinksToFolder runs CommandMoveToLocation, and the EditLink and DeleteLinks handlers
        /// front CommandEditItem and CommandDeleteItem.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Cut
                            , ActionCut, CanCut),

                        new CommandBinding(ApplicationCommands.Copy
                            , ActionCopy, CanCopy),

                        new CommandBinding(ApplicationCommands.Paste
                            , ActionPaste, CanPaste),

                        new CommandBinding(CoreCommands.SelectAll
                            , ActionSelectAll, CanSelectAll),

                        new CommandBinding(CoreCommands.SelectNone
                            , ActionSelectNone, CanSelectNone),

                        new CommandBinding(LocalCommands.AddLink
                            , ActionAddLink, CanAddLink),

                        new CommandBinding(LocalCommands.EditItem
                            , ActionEditLink, CanEditLink),

                        new CommandBinding(LocalCommands.DeleteItem
                            , ActionDeleteLinks, CanDeleteLinks),

                        new CommandBinding(LocalCommands.DeleteContent
                            , ActionDeleteContent, CanDeleteContent),

                          new CommandBinding(LocalCommands.AddLinksToFolder
                            , ActionAddLinksToFolder, CanAddLinksToFolder),

                        new CommandBinding(LocalCommands.MoveLinksToFolder
                            , ActionMoveLinksToFolder, CanMoveLinksToFolder),
                };
                return _routedCommandBindings;
            }
        }
        private void ActionCut(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandCut.Execute(e.Parameter);
        }
        private void CanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            // Leaving CanExecute unset keeps it false, so each command is disabled while
            // DataContext is null.
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandCut.CanExecute(e.Parameter);
        }

        private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandCopy.Execute(e.Parameter);
        }
        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
        }
        private void ActionPaste(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CommandPaste.Execute(e.Parameter);
        }
        private void CanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandPaste.CanExecute(e.Parameter);
        }
        private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandSelectAll.Execute(e.Parameter);
        }
        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
        }
        private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandSelectNone.Execute(e.Parameter);
        }
        private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
        }
        /// <summary>
        /// The LocalCommands handlers follow the same pattern as the clipboard ones: each Action
        /// passes e.Parameter to a view model command, and each Can handler copies that command's
        /// CanExecute result.
        /// </summary>
        private void ActionAddLink(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandAddLink.Execute(e.Parameter);
        }
        private void CanAddLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddLink.CanExecute(e.Parameter);
        }
        private void ActionEditLink(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandEditItem.Execute(e.Parameter);
        }
        private void CanEditLink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandEditItem.CanExecute(e.Parameter);
        }
        private void ActionDeleteLinks(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandDeleteItem.Execute(e.Parameter);
        }
        private void CanDeleteLinks(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandDeleteItem.CanExecute(e.Parameter);
        }
        private void ActionDeleteContent(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandDeleteContent.Execute(e.Parameter);
        }
        private void CanDeleteContent(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandDeleteContent.CanExecute(e.Parameter);
        }
        private void ActionAddLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandAddToLocation.Execute(e.Parameter);
        }
        private void CanAddLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandAddToLocation.CanExecute(e.Parameter);
        }
        private void ActionMoveLinksToFolder(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandMoveToLocation.Execute(e.Parameter);
        }
        private void CanMoveLinksToFolder(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandMoveToLocation.CanExecute(e.Parameter);
        }
        #endregion
        public SharedLZLinkList()
        {
            InitializeComponent();
            // Without this, none of the eleven handlers above are attached to the control.
            this.CommandBindings.AddRange(RoutedCommandBindings);
        }
        /// <summary>
        /// A hard cast: a null DataContext gives null, which the Can handlers check, while a
        /// DataContext of another type throws here.
        /// </summary>
        public SharedLZLinkListModel ViewModel => (SharedLZLinkListModel)DataContext;
        /// <summary>
        /// Same object as ViewModel, but the as-cast gives null instead of throwing for another
        /// type.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as SharedLZLinkListModel;
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Focusing on any click puts this control on the route of keyboard-invoked routed
            // commands.
            this.Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Focuses the list and marks the preview event handled, so the press goes no further along
        /// the route. Items inside the list don't receive it, and the current selection is kept.
        /// </summary>
        private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                listBox.Focus();
                e.Handled = true;
            }
        }
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A sender that isn't a ListBox is ignored.
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                // Every added and removed item is cast to LinkViewIcon, so the ListBox must hold
                // only LinkViewIcon items; their Model values are what reach Links.
                this.ViewModel.Links.UpdateVirtualisedItems(
                    e.AddedItems.Cast<LinkViewIcon>().Select(i => i.Model),
                    e.RemovedItems.Cast<LinkViewIcon>().Select(i => i.Model)
                );

                // For example, with five items selected, a plain click on one already selected
                // removes the other four and adds none. This branch then runs and passes the one
                // model left in SelectedItems, with false, to UpdateItemsNotIn.
                if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
                {
                    this.ViewModel.Links.UpdateItemsNotIn(listBox.SelectedItems.Cast<LinkViewIcon>().Select(i => i.Model), false);
                }
            }
        }
    }
}
