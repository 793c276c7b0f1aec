/*
 * Wraps a folder tree for picking a single folder and keeps the picked path in step with a
 * parameters object supplied by the caller. Assigning Parameters fills the tree through the
 * parameters' FetchFolders, expands its first layer and subscribes to tree node changes. After
 * that, every node change, or a successful OpenPath, writes the node's path into FolderSelected,
 * which cleans it and copies it back into the parameters. The tree instance is created once and
 * reused across parameter changes.
 */
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using System;

namespace Linker.WPFGUI.ComponentViewModel
{
	public class FolderSelectSingleModel : NotificationObject
	{
		private FolderSelectSingleParams _folderSelectParams;
		private readonly SelectFolderTree _viewFoldersAvailable;
		private string _strSelectedFolder = string.Empty;

		public FolderSelectSingleModel()
		{
			_viewFoldersAvailable = new SelectFolderTree();
		}

		public FolderSelectSingleParams Parameters { 
			get { return _folderSelectParams; }
			// The handler is detached before the swap and attached again only after the tree is
			// filled and expanded, so node changes raised while loading do not overwrite
			// FolderSelected.
			set { if (!object.Equals(_folderSelectParams, value)) {
					if (_folderSelectParams != null) {
						_viewFoldersAvailable.CurrentNodeChanged -= _viewFoldersAvailable_NodeChanged;
					}
					_folderSelectParams = value; 
					if (_folderSelectParams != null)
					{
						_folderSelectParams.FetchFolders(_viewFoldersAvailable);
						_viewFoldersAvailable.ExpandFirstLayers(1);
						_viewFoldersAvailable.CurrentNodeChanged += _viewFoldersAvailable_NodeChanged;
						_viewFoldersAvailable.IsSelected = true;
					}

					RaisePropertyChanged("ShowNew");
					RaisePropertyChanged("FolderSelected");
					RaisePropertyChanged("FoldersAvailable");
				}
			}
		}

		public bool ShowNew { 
			get { 
				if (_folderSelectParams == null)
					return false;
				return _folderSelectParams.AllowNew;}
		}

		public string FolderSelected { 
			get { return _strSelectedFolder; }
			// The value is cleaned first and only a real change is pushed on, so Parameters must
			// be set before any different path is assigned.
			set { value = FolderHelper.CleanFolderPathEdit(value);
				if (SetAndNotify(ref _strSelectedFolder, value, "FolderSelected")) {
					_folderSelectParams.FolderSelected = _strSelectedFolder;
				}
			}
		}

		public SelectFolderTree FoldersAvailable { 
			get { return _viewFoldersAvailable; }
		}

		public bool OpenPath(string folderPath) {
			var node = _viewFoldersAvailable.GotoPath(folderPath, true);
			if (node != null) {
				FolderSelected = node.GetPath(true, false);
			}

			return node != null;
		}

		public void ExpandLayers(int layerCount) {
			_viewFoldersAvailable.ExpandFirstLayers(layerCount);
		}

		private void _viewFoldersAvailable_NodeChanged(BoundTreeRootSync<Guid, Folder> sender, BoundTreeNodeSyncChangeEventArgs<Guid, Folder> args) {
			if (args.Item != null) {
				FolderSelected = args.Item.GetPath(true, false);
			}
		}
	}
}
