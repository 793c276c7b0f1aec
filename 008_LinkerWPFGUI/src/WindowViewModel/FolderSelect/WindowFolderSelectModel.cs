/*
 * Window model for choosing a folder. It takes FolderSelectParams from the caller and builds
 * FolderSelectSingleParams for an inner FolderSelectSingleModel from the document and AllowNew,
 * while AllowHome is checked only by its own save test. While the window is open the chosen path
 * lives in the inner parameters, and it is copied into the caller's parameters only when the Save
 * operation completes.
 */
using Linker.WPFGUI.ComponentViewModel;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.WindowViewModel.FolderSelect.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using System;

namespace Linker.WPFGUI.WindowViewModel.FolderSelect
{
	public class WindowFolderSelectModel : LinkerWindowViewModel
    {
		private FolderSelectParams _folderSelectParams;
		private readonly FolderSelectSingleModel _folderSelectSingle;
		private RelayCommand _relayCmdExpandFolders;

		public WindowFolderSelectModel()
		{
			_folderSelectSingle = new FolderSelectSingleModel();
		}

		protected override void DisposeObject()
		{
			// Clearing Parameters also clears the inner model's parameters, which detaches its
			// tree handler.
			Parameters = null;
			base.DisposeObject();
		}

		public FolderSelectParams Parameters { 
			get { return _folderSelectParams; }
			set { if (!object.Equals(_folderSelectParams, value)) {
					if (_folderSelectParams != null) {
						_folderSelectParams = null;
					}
					_folderSelectSingle.Parameters = null;
					_folderSelectParams = value; 
					if (_folderSelectParams != null) {
						_folderSelectSingle.Parameters = new FolderSelectSingleParams(_folderSelectParams.Document, _folderSelectParams.AllowNew);
					}

					RaisePropertyChanged("FolderSelectSingle");
				}
			}
		}

		public FolderSelectSingleModel FolderSelectSingle { 
			get { return _folderSelectSingle; }
		}

		public RelayCommand CommandExpandFolders {
			get { return _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders)); }
		}

		private void ActionExpandFolders(object objParams) {
			string strCommand = objParams.GetParameter("none");

			if (strCommand == null)
				return;

			// Maps the button parameter to a layer count: none passes 1, as when parameters are
			// first set, lN passes N+1 (l2 gives 3), and all passes int.MaxValue; any other string
			// does nothing.
			switch (strCommand) {
				case "none":
					_folderSelectSingle.ExpandLayers(1);
					break;
				case "all":
					_folderSelectSingle.ExpandLayers(int.MaxValue);
					break;
				case "l1":
					_folderSelectSingle.ExpandLayers(2);
					break;
				case "l2":
					_folderSelectSingle.ExpandLayers(3);
					break;
				case "l3":
					_folderSelectSingle.ExpandLayers(4);
					break;
				case "l4":
					_folderSelectSingle.ExpandLayers(5);
					break;
			}
		}

		private bool ActionCanExpandFolders(object objParam) {
			return true;
		}

		public bool? CompleteOperation(string parameter)
		{
			if (parameter == "Save")
			{
				UpdateReturnParams();
				return true;
			} else {
				return false;
			}
		}

		public bool CanCompleteOperation(string parameter)
		{

			if (parameter == "Save")
			{
				if (_folderSelectSingle.Parameters == null)
					return false;

				// Both parameter objects are set together, so the outer one is non-null here; an
				// empty path, meaning no folder picked, is accepted only when AllowHome is true.
				if (_folderSelectParams.AllowHome)
					return true;
				else
					return !String.IsNullOrEmpty(_folderSelectSingle.Parameters.FolderSelected);
			} else {
				return true;
			}
		}

		private void UpdateReturnParams() {
			_folderSelectParams.FolderSelected = _folderSelectSingle.Parameters.FolderSelected;
		}
	}
}
