/*
 * Code-behind for the folders panel. Each routed command from LocalCommands is mapped to a
 * matching command on the LinkSourceViewModelFolders held in DataContext, and the command
 * parameter is forwarded to both Execute and CanExecute. RoutedCommandBindings builds the bindings
 * once, and the constructor copies them into the control's CommandBindings so routed commands
 * raised inside the panel reach these handlers. The remaining handlers manage focus and an inline
 * edit box: a loaded text box takes focus with its text selected, Enter commits the edit only when
 * the view model allows it, and Escape abandons it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for LinkSourcePanelFolders.xaml
    /// </summary>
    public partial class LinkSourcePanelFolders : UserControl, IViewModelContainer
    {
        #region Properties
            /// <summary>
            /// DataContext is cast directly, so with no DataContext this property is null. The
            /// handlers below guard against that with a null check or with ?. before they touch a
            /// command.
            /// </summary>
            [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")] [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
            public LinkSourceViewModelFolders ViewModel => (LinkSourceViewModelFolders)DataContext;

            /// <summary>
            /// The 'as' cast yields null rather than throwing when DataContext is not a
            /// LinkSourceViewModel.
            /// </summary>
            public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;
        
            /// <summary>
            /// Backing field for the binding set; it stays null until RoutedCommandBindings is
            /// first read.
            /// </summary>
            private CommandBindingCollection _routedCommandBindings = null;
            public CommandBindingCollection RoutedCommandBindings
            {
                get
                {
                    if (_routedCommandBindings == null)
                    {
                        // Each binding pairs one LocalCommands entry with two handlers: an Action
                        // handler that runs the view model command and a Can handler that reports
                        // its CanExecute. EditItem is routed to the folder edit command and
                        // DeleteItem to folder deletion.
                        _routedCommandBindings = new CommandBindingCollection
                                                 {
                                                     new CommandBinding( LocalCommands.DeleteItem,                 ActionDeleteItem,                 CanDeleteItem ),
                                                     new CommandBinding( LocalCommands.EditItem,                   ActionRenameItem,                 CanRenameItem ),
                                                     new CommandBinding( LocalCommands.AddFolder,                  ActionAddFolder,                  CanAddFolder ),
                                                     new CommandBinding( LocalCommands.MoveFolderToParent,         ActionMoveFolderToParent,         CanMoveFolderToParent ),
                                                     new CommandBinding( LocalCommands.CopyFolderToFolder,         ActionCopyFolderToFolder,         CanCopyFolderToFolder ),
                                                     new CommandBinding( LocalCommands.MoveFolderToFolder,         ActionMoveFolderToFolder,         CanMoveFolderToFolder ),
                                                     new CommandBinding( LocalCommands.CopyLocationToConstruct,    ActionCopyLocationToConstruct,    CanCopyLocationToConstruct ),
                                                     new CommandBinding( LocalCommands.MoveLocationToConstruct,    ActionMoveLocationToConstruct,    CanMoveLocationToConstruct ),
                                                     new CommandBinding( LocalCommands.MergeFoldersChildren,       ActionMergeFoldersChildren,       CanMergeFoldersChildren ),
                                                     new CommandBinding( LocalCommands.MergeFolderIntoParent,      ActionMergeFolderIntoParent,      CanMergeFolderIntoParent ),
                                                     new CommandBinding( LocalCommands.MergeFolderToFolder,        ActionMergeFolderToFolder,        CanMergeFolderToFolder ),
                                                     new CommandBinding( LocalCommands.RemoveEmptyFolders,         ActionRemoveEmptyFolders,         CanRemoveEmptyFolders ),
                                                     new CommandBinding( LocalCommands.RemoveDuplicateFolders,     ActionRemoveDuplicateFolders,     CanRemoveDuplicateFolders ),
                                                 };
                    }

                    return _routedCommandBindings;
                }
            }
        #endregion //Properties

        #region Constructor
            public LinkSourcePanelFolders()
            {
                InitializeComponent();
                // Registers the bindings on this control, so routed commands raised from focused
                // elements inside the panel bubble up to these handlers.
                CommandBindings.AddRange( RoutedCommandBindings );
            }
        #endregion //Constructor

        #region Events

            //Command events
            private void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e)
            {
                // Without a view model the command is ignored and nothing is executed.
                if (ViewModel == null) return;
                ViewModel.CommandDeleteFolder.Execute(e.Parameter);
            }

            private void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e)
            {
                // Returning early leaves e.CanExecute at its default of false, so the command
                // stays disabled while DataContext is null.
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandDeleteFolder.CanExecute(e.Parameter);
            }

            private void ActionRenameItem(object sender, ExecutedRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                ViewModel.CommandEditFolder.Execute(e.Parameter);
            }

            private void CanRenameItem(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandEditFolder.CanExecute(e.Parameter);
            }

            private void ActionAddFolder(object sender, ExecutedRoutedEventArgs e)
            {
                // The ?. operator skips the call when ViewModel is null, which gives the same
                // outcome as the early return in the delete and rename handlers.
                ViewModel?.CommandAddFolder.Execute(e.Parameter);
            }

            private void CanAddFolder(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandAddFolder.CanExecute(e.Parameter);
            }

            private void ActionMoveFolderToParent(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandMoveFolderToParent.Execute(e.Parameter);
            }

            private void CanMoveFolderToParent(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMoveFolderToParent.CanExecute(e.Parameter);
            }

            private void ActionCopyFolderToFolder(object sender, ExecutedRoutedEventArgs e)
            {
                // e.Parameter is passed through unchanged, so the view model command receives
                // whatever CommandParameter the invoking element set. The matching Can handler
                // checks that same value.
                ViewModel?.CommandCopyFolderToFolder.Execute(e.Parameter);
            }

            private void CanCopyFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandCopyFolderToFolder.CanExecute(e.Parameter);
            }

            private void ActionMoveFolderToFolder(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandMoveFolderToFolder.Execute(e.Parameter);
            }

            private void CanMoveFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMoveFolderToFolder.CanExecute(e.Parameter);
            }

            private void ActionCopyLocationToConstruct(object sender, ExecutedRoutedEventArgs e)
            {
                // Both this panel and the tags panel have a location-to-construct pair, and each
                // forwards to the command of the same name on its own view model.
                ViewModel?.CommandCopyLocationToConstruct.Execute(e.Parameter);
            }

            private void CanCopyLocationToConstruct(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandCopyLocationToConstruct.CanExecute(e.Parameter);
            }

            private void ActionMoveLocationToConstruct(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandMoveLocationToConstruct.Execute(e.Parameter);
            }

            private void CanMoveLocationToConstruct(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMoveLocationToConstruct.CanExecute(e.Parameter);
            }

            private void ActionMergeFoldersChildren(object sender, ExecutedRoutedEventArgs e)
            {
                // The merge commands follow the same pattern: LocalCommands.MergeFoldersChildren,
                // MergeFolderIntoParent and MergeFolderToFolder each go to the view model command
                // with the matching name.
                ViewModel?.CommandMergeFoldersChildren.Execute(e.Parameter);
            }

            private void CanMergeFoldersChildren(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMergeFoldersChildren.CanExecute(e.Parameter);
            }

            private void ActionMergeFolderIntoParent(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandMergeFolderIntoParent.Execute(e.Parameter);
            }

            private void CanMergeFolderIntoParent(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMergeFolderIntoParent.CanExecute(e.Parameter);
            }

            private void ActionMergeFolderToFolder(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandMergeFolderToFolder.Execute(e.Parameter);
            }

            private void CanMergeFolderToFolder(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandMergeFolderToFolder.CanExecute(e.Parameter);
            }

            private void ActionRemoveEmptyFolders(object sender, ExecutedRoutedEventArgs e)
            {
                // The clean-up commands still receive e.Parameter like the others, and CanExecute
                // decides whether they are enabled.
                ViewModel?.CommandRemoveEmptyFolders.Execute(e.Parameter);
            }

            private void CanRemoveEmptyFolders(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandRemoveEmptyFolders.CanExecute(e.Parameter);
            }

            private void ActionRemoveDuplicateFolders(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel?.CommandRemoveDuplicateFolders.Execute(e.Parameter);
            }

            private void CanRemoveDuplicateFolders(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandRemoveDuplicateFolders.CanExecute(e.Parameter);
            }

            // Side panel
            protected override void OnMouseDown(MouseButtonEventArgs e)
            {
                // Clicking empty panel area moves keyboard focus to the panel itself, if the
                // control is focusable, before the base class handles the press.
                Focus();
                base.OnMouseDown(e);
            }

            private void TextBox_Loaded(object sender, RoutedEventArgs e)
            {
                // When a TextBox wired to this handler loads, it starts with focus and all its
                // text selected, so typing overwrites it at once.
                if (sender is TextBox tb)
                {
                    tb.Focus();
                    tb.SelectAll();
                }
            }

            private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e)
            {
                // This is a preview (tunnelling) handler, so it sees Enter and Escape before the
                // TextBox does. With no view model, the keys pass through untouched.
                if (ViewModel == null) return;

                // Any key other than Return or Escape is left unhandled and reaches the TextBox
                // normally.
                switch (e.Key)
                {
                    case Key.Return:
                        // If CanSaveEdit returns false the edit stays open. The key is still
                        // marked handled, so Enter neither goes into the TextBox nor reaches any
                        // other handler.
                        if (ViewModel.CanSaveEdit())
                        {
                            ViewModel.CloseEdit(true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        // Escape always closes the edit, passing false where a successful Enter
                        // passes true.
                        ViewModel.CloseEdit(false);
                        e.Handled = true;
                        break;
                }
            }

            private void Folders_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
                // Gives the TreeView keyboard focus on any mouse press, before the item under the
                // pointer processes it. Routed commands raised afterwards then start from inside
                // this panel and meet its bindings.
                if( sender is TreeView t )
                {
                    t.Focus();
                }
            }

            private void Views_PreviewMouseDown(object sender, MouseButtonEventArgs e)
            {
                // Does the same focus step as Folders_PreviewMouseDown, but for whichever TreeView
                // is attached to this handler.
                if( sender is TreeView t )
                {
                    t.Focus();
                }
            }
        #endregion //Events
    }
}
