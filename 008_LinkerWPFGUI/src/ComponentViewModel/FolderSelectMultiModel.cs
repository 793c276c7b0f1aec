/*
 * A view model for choosing several folders, either by picking a node in a folder tree or by
 * typing a path. Assigning Parameters fills the tree and adopts the parameters' sorted selection.
 * An adaptor then mirrors that selection into the bound list that the view shows. The add and
 * delete commands change only the sorted selection, and the adaptor carries each change over to
 * the bound list. Moving the tree's current node copies that node's path into the typed-path text,
 * so it can be edited before it is added directly. The add and delete actions use the sorted
 * selection, so Parameters must be set before they run.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.Common;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ListSync;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using System;
using System.Linq;

namespace Linker.WPFGUI.ComponentViewModel
{
    public class FolderSelectMultiModel : NotificationObject
    {
        #region Fields

        private FolderSelectMultiParams _folderSelectMultiParams;
        private SyncableSorted<string> _sortedFoldersSelected;
        /// <summary>
        /// Keeps _viewFoldersSelected in step with _sortedFoldersSelected, and is disposed and
        /// rebuilt whenever Parameters changes.
        /// </summary>
        private ObservableToBoundAdaptor<string, ItemSelect<string>> _viewsortedTagsAdaptor;
        private readonly BoundItemCollectionSelect<string, ItemEdit<string>> _viewFoldersSelected;
        private readonly SelectFolderTree _viewFoldersAvailable;
        private RelayCommand _relayCmdAddFolderDirect;
        private RelayCommand _relayCmdAddFolder;
        private RelayCommand _relayCmdDeleteFolder;
        private string _strFolderAdd = string.Empty;

        #endregion //Fields

        public FolderSelectMultiModel()
        {
            _viewFoldersAvailable = new SelectFolderTree();
            // With the ordinal comparer, entries are matched case-sensitively, so "Docs" and
            // "docs" are two separate entries.
            _viewFoldersSelected = new BoundItemCollectionSelect<string, ItemEdit<string>>(name => new ItemEdit<string>(name), StringComparer.Ordinal);
        }

        public FolderSelectMultiParams Parameters
        {
            get => _folderSelectMultiParams;
            set
            {
                // Setting the same parameters again returns early, so the tree is not fetched
                // again and the handler is not attached a second time.
                if (Equals(_folderSelectMultiParams, value)) return;
                _sortedFoldersSelected = null;
                // The old adaptor and tree handler are removed before the switch, so the previous
                // selection no longer feeds the view list and the handler is not subscribed twice.
                if (_folderSelectMultiParams != null)
                {
                    _viewFoldersAvailable.CurrentNodeChanged -= _viewFoldersAvailable_NodeChanged;
                    if (_viewsortedTagsAdaptor != null)
                    {
                        _viewsortedTagsAdaptor.Dispose();
                        _viewsortedTagsAdaptor = null;
                    }
                }
                _folderSelectMultiParams = value;
                if (_folderSelectMultiParams != null)
                {
                    // The tree is filled before expansion and subscription, so loading nodes does
                    // not fire the node-changed handler.
                    _folderSelectMultiParams.FetchFolders(_viewFoldersAvailable);
                    _sortedFoldersSelected = _folderSelectMultiParams.FoldersSelected;
                    _viewsortedTagsAdaptor = new ObservableToBoundAdaptor<string, ItemSelect<string>>(_sortedFoldersSelected, _viewFoldersSelected, true);
                    _viewFoldersAvailable.ExpandFirstLayers(1);
                    _viewFoldersAvailable.CurrentNodeChanged += _viewFoldersAvailable_NodeChanged;
                }
                // All three properties depend on the parameters, so each of them is raised even
                // when the new value is null.
                RaisePropertyChanged(nameof(ShowNew));
                RaisePropertyChanged(nameof(FoldersSelected));
                RaisePropertyChanged(nameof(FoldersAvailable));
            }
        }

        /// <summary>
        /// Returns false when no parameters are set.
        /// </summary>
        public bool ShowNew => _folderSelectMultiParams?.AllowNew ?? false;

        public string FolderAdd
        {
            get => _strFolderAdd;
            set
            {
                //User can type stuff in, no back slashing
                value = FolderHelper.CleanFolderPathEdit(value);
                SetAndNotify(ref _strFolderAdd, value, nameof(FolderAdd));
            }
        }

        public BoundItemCollectionSelect<string, ItemEdit<string>> FoldersSelected => _viewFoldersSelected;
        public SelectFolderTree FoldersAvailable => _viewFoldersAvailable;

        public void RefreshSelected()
        {
            _viewsortedTagsAdaptor?.Refresh();
        }

        public RelayCommand CommandAddFolderDirect => _relayCmdAddFolderDirect ?? (_relayCmdAddFolderDirect = new RelayCommand(ActionAddFolderDirect, ActionCanAddFolderDirect));
        public RelayCommand CommandAddFolder => _relayCmdAddFolder ?? (_relayCmdAddFolder = new RelayCommand(ActionAddFolder, ActionCanAddFolder));
        public RelayCommand CommandDeleteFolder => _relayCmdDeleteFolder ?? (_relayCmdDeleteFolder = new RelayCommand(ActionDeleteFolder, ActionCanDeleteFolder));

        // ReSharper disable once UnusedParameter.Local
        private void ActionAddFolderDirect(object objParams)
        {
            // Typed text is cleaned again here with the final-path cleaner, which is not the same
            // as the edit-time cleaning in FolderAdd.
            var strFolder = FolderHelper.CleanFolderPath(_strFolderAdd);
            // The selection is indexed by this same string on the next line, which relies on the
            // adaptor having already mirrored the add into the view list.
            _sortedFoldersSelected.AddReplace(strFolder);
            _viewFoldersSelected[strFolder].IsSelected = true;
        }

        // ReSharper disable once UnusedParameter.Local
        private bool ActionCanAddFolderDirect(object objParams) => !string.IsNullOrEmpty(_strFolderAdd) ;

        // ReSharper disable once UnusedParameter.Local
        private void ActionAddFolder(object objParams)
        {
            var selected = _viewFoldersAvailable.SelectedNode;
            if (selected == null) return;
            // Uses the same path form as the node-changed handler, so a folder added from the tree
            // matches one typed after that node was selected.
            var folderpath = selected.GetPath(true, false);
            _sortedFoldersSelected.AddReplace(folderpath);
            _viewFoldersSelected[folderpath].IsSelected = true;
        }

        // ReSharper disable once UnusedParameter.Local
        private bool ActionCanAddFolder(object objParam) => _viewFoldersAvailable != null && _viewFoldersAvailable.SelectedNode != null;

        // ReSharper disable once UnusedParameter.Local
        private void ActionDeleteFolder(object objParams)
        {
            // The selection is copied to a list first, because each Remove changes the view
            // collection through the adaptor while the loop runs.
            var itemsdelete = _viewFoldersSelected.GetSelectedItems().ToList();
            foreach (var strvalue in itemsdelete)
            {
                _sortedFoldersSelected.Remove(strvalue);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private bool ActionCanDeleteFolder(object objParam) => _viewFoldersSelected != null && _viewFoldersSelected.SelectedCount > 0;

        /// <summary>
        /// When the current node becomes null, FolderAdd is left unchanged. Assigning through the
        /// property applies the edit-time cleaning and raises the change notice.
        /// </summary>
        private void _viewFoldersAvailable_NodeChanged(BoundTreeRootSync<Guid, Folder> sender, BoundTreeNodeSyncChangeEventArgs<Guid, Folder> args)
        {
            if (args.Item != null)
                FolderAdd = args.Item.GetPath(true, false); //Do not want the root node
        }
    }
}
