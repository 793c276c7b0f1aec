using System.Collections.Generic;
using Linker.Engine.Document.FileCache;

namespace Linker.WPFGUI.WindowViewModel.FileRecover.Params
{
	/// <summary>
	/// Carries the cached copies found at start-up into the recovery dialog, and the ones the user
	/// chose to restore out of it.
	/// </summary>
	public class FileRecoverParams
	{
		private List<LocalFileHandle> _lstExistingHandles = new List<LocalFileHandle>();
		private List<LocalFileHandle> _lstSelectedHandles = new List<LocalFileHandle>();

		/// <summary>
		/// The cached copies offered.
		/// </summary>
		public List<LocalFileHandle> ExistingHandles
		{
			get { return _lstExistingHandles; }
			set { _lstExistingHandles = value; }
		}

		/// <summary>
		/// The cached copies to restore; empty until the dialog is confirmed.
		/// </summary>
		public List<LocalFileHandle> SelectedHandles
		{
			get { return _lstSelectedHandles; }
			set { _lstSelectedHandles = value; }
		}
	}
}
