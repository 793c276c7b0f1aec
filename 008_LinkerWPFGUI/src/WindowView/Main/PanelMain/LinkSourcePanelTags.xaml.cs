/*
 * Code-behind for the tags panel, built on the same pattern as the folders panel. Routed commands
 * are bound once to handlers that forward the command parameter to the matching command on the
 * LinkSourceViewModelTags in DataContext. Besides the LocalCommands entries, it also binds the
 * shared CoreCommands SelectAll and SelectNone. Inline tag editing uses the same Enter and Escape
 * handling, and right-button presses on the list are swallowed so the selection stays as it was.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.Commands;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain;

namespace Linker.WPFGUI.WindowView.Main.PanelMain
{
    /// <summary>
    /// Interaction logic for LinkSourcePanelTags.xaml
    /// </summary>
    public partial class LinkSourcePanelTags : UserControl, IViewModelContainer
    {
        #region Properties
            /// <summary>
            /// Hard cast of DataContext: it is null when unset and throws InvalidCastException for
            /// any other type.
            /// </summary>
            [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")] [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Global")]
            public LinkSourceViewModelTags ViewModel => (LinkSourceViewModelTags)DataContext;

            public BaseViewModel LocalViewModel => DataContext as LinkSourceViewModel;

            private CommandBindingCollection _routedCommandBindings = null;
            public CommandBindingCollection RoutedCommandBindings
            {
                get
                {
                    if (_routedCommandBindings == null)
                    {
                        // CoreCommands SelectAll and SelectNone are bound next to the
                        // LocalCommands entries, so this control answers those shared commands
                        // whenever they are raised inside it.
                        _routedCommandBindings = new CommandBindingCollection
                                                 {
                                                     new CommandBinding(CoreCommands            .SelectAll,                 ActionSelectAll,                CanSelectAll),
                                                     new CommandBinding(CoreCommands            .SelectNone,                ActionSelectNone,               CanSelectNone),
                                                     new CommandBinding(LocalCommands           .DeleteItem,                ActionDeleteItem,               CanDeleteItem),
                                                     new CommandBinding(LocalCommands           .EditItem,                  ActionRenameItem,               CanRenameItem),
                                                     new CommandBinding(LocalCommands           .CopyLocationToConstruct,   ActionCopyLocationToConstruct,  CanCopyLocationToConstruct),
                                                     new CommandBinding(LocalCommands           .MoveLocationToConstruct,   ActionMoveLocationToConstruct,  CanMoveLocationToConstruct),
                                                     new CommandBinding(LocalCommands           .MergeTags,                 ActionMergeTag,                 CanMergeTag),
                                                     new CommandBinding(LocalCommands           .RemoveEmptyTags,           ActionRemoveEmptyTag,           CanRemoveEmptyTag),
                                                     new CommandBinding(LocalCommands           .RemoveDuplicateTags,       ActionRemoveDuplicateTag,       CanRemoveDuplicateTag),
                                                 };
                    }

                    return _routedCommandBindings;
                }
            }
        #endregion //Properties

        #region Constructor
            public LinkSourcePanelTags()
            {
                InitializeComponent();
                // Copies the bindings into CommandBindings once. The constructor does not read
                // RoutedCommandBindings again afterwards.
                CommandBindings.AddRange( RoutedCommandBindings );
            }
        #endregion //Constructor

        #region Events

            //Command events
            private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                ViewModel.CommandSelectAll.Execute(e.Parameter);
            }

            private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
            {
                // An early return leaves CanExecute false, which keeps select-all disabled until a
                // view model is present.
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
            /// The generic EditItem command maps to CommandTagEdit here.
            /// </summary>
            private void ActionRenameItem(object sender, ExecutedRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                ViewModel.CommandTagEdit.Execute(e.Parameter);
            }

            private void CanRenameItem(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandTagEdit.CanExecute(e.Parameter);
            }

            private void ActionDeleteItem(object sender, ExecutedRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                // DeleteItem maps to CommandDeleteTag here, while the folders panel sends the same
                // routed command to folder deletion. Which one runs depends on the panel the
                // command is raised in.
                ViewModel.CommandDeleteTag.Execute(e.Parameter);
            }

            private void CanDeleteItem(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandDeleteTag.CanExecute(e.Parameter);
            }

            private void ActionCopyLocationToConstruct(object sender, ExecutedRoutedEventArgs e)
            {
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

            private void ActionMergeTag(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel.CommandTagsMerge.Execute(e.Parameter);
            }

            /// <summary>
            /// MergeTags, RemoveEmptyTags and RemoveDuplicateTags map to CommandTagsMerge,
            /// CommandTagsRemoveEmpty and CommandTagsRemoveDuplicate respectively.
            /// </summary>
            private void CanMergeTag(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandTagsMerge.CanExecute(e.Parameter);
            }
        
            private void ActionRemoveEmptyTag(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel.CommandTagsRemoveEmpty.Execute(e.Parameter);
            }

            private void CanRemoveEmptyTag(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandTagsRemoveEmpty.CanExecute(e.Parameter);
            }

            private void ActionRemoveDuplicateTag(object sender, ExecutedRoutedEventArgs e)
            {
                ViewModel.CommandTagsRemoveDuplicate.Execute(e.Parameter);
            }

            private void CanRemoveDuplicateTag(object sender, CanExecuteRoutedEventArgs e)
            {
                if (ViewModel == null) return;
                e.CanExecute = ViewModel.CommandTagsRemoveDuplicate.CanExecute(e.Parameter);
            }

            // Side panel
            protected override void OnMouseDown(MouseButtonEventArgs e)
            {
                // A click that reaches the UserControl moves focus to the panel, so later key
                // handling and routed commands start from here.
                Focus();
                base.OnMouseDown(e);
            }

            private void TextBox_Loaded(object sender, RoutedEventArgs e)
            {
                // A TextBox that loads with this handler gets focus and full selection, so typing
                // replaces its current text immediately.
                if (sender is TextBox tb)
                {
                    tb.Focus();
                    tb.SelectAll();
                }
            }

            private void Editable_OnPreviewKeyDown(object sender, KeyEventArgs e)
            {
                // Runs in the tunnelling phase, ahead of the TextBox, and handles nothing when
                // there is no view model.
                if (ViewModel == null) return;

                switch (e.Key)
                {
                    case Key.Return:
                        // Enter is consumed even when CanSaveEdit refuses, so the editor stays
                        // open and the key goes no further.
                        if (ViewModel.CanSaveEdit())
                        {
                            ViewModel.CloseEdit(true);
                        }
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        // Escape closes the edit with false, whatever CanSaveEdit would return.
                        ViewModel.CloseEdit(false);
                        e.Handled = true;
                        break;
                }
            }

            private void Editable_OnLostFocus(object sender, RoutedEventArgs e)
            {
                // Don't reset on lost focus
            }

            /// <summary>
            /// Handling the preview event stops the press from reaching the ListBox and its items,
            /// so the clicked entry is not selected. Commands raised from a menu afterwards see the
            /// selection made before the right-click.
            /// </summary>
            private void ListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
            {
                // Don't change the selection with the context menu. 
                e.Handled = true;
            }
        #endregion //Events
    }
}
