using System.Linq;
using Linker.Engine.Document.FileCache;
using Linker.WPFGUI.WindowViewModel.FileRecover.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace Linker.WPFGUI.WindowViewModel.FileRecover
{
	/// <summary>
	/// Dialog view model: lists the cached copies of documents left by an earlier session, each
	/// ticked when it can be restored, and returns the ticked ones when the dialog is confirmed
	/// with "Recover".
	/// </summary>
	public class WindowFileRecoverModel : LinkerWindowViewModel
	{
		private FileRecoverParams _fileRecoverParams;
		private readonly BoundItemCollectionCheck<LocalFileHandle, ItemCheck<LocalFileHandle>> _lstHandles;

		public WindowFileRecoverModel()
		{
			_lstHandles = new BoundItemCollectionCheck<LocalFileHandle, ItemCheck<LocalFileHandle>>(handle => new ItemCheck<LocalFileHandle>(handle));
		}

		protected override void DisposeObject()
		{
			Parameters = null;
			base.DisposeObject();
		}

		public FileRecoverParams Parameters
		{
			get { return _fileRecoverParams; }
			set
			{
				if (!object.Equals(_fileRecoverParams, value))
				{
					_fileRecoverParams = value;

					_lstHandles.Load(_fileRecoverParams?.ExistingHandles);
					_lstHandles.SetCheckedItems(handle => handle.CanRestore);

					RaisePropertyChanged(nameof(Handles));
				}
			}
		}

		/// <summary>
		/// The cached copies, each with a tick.
		/// </summary>
		public BoundItemCollectionCheck<LocalFileHandle, ItemCheck<LocalFileHandle>> Handles
		{
			get { return _lstHandles; }
		}

		public bool? CompleteOperation(string parameter)
		{
			if (parameter == "Recover")
			{
				_fileRecoverParams.SelectedHandles = _lstHandles.GetCheckedItems().Where(handle => handle.CanRestore).ToList();
				return true;
			}

			return false;
		}

		/// <summary>
		/// "Recover" needs a ticked copy whose original and cache both exist.
		/// </summary>
		public bool CanCompleteOperation(string parameter)
		{
			if (parameter == "Recover")
				return _fileRecoverParams != null && _lstHandles.GetCheckedItems().Any(handle => handle.CanRestore);

			return true;
		}
	}
}
