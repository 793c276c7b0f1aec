/*
 * Carries a document and two options into the folder-select window and carries the chosen path
 * back out. Only FolderSelected is writable; it starts as an empty string and the window model
 * sets it when the user saves.
 */
using Linker.Engine.Document;
using WelmeLio.Core.MVVM.ViewModel;
using System;

namespace Linker.WPFGUI.WindowViewModel.FolderSelect.Params
{
	public class FolderSelectParams
	{
		private readonly LinkerDocument _linkerDocument;
		private readonly bool _bAllowHome;
		private readonly bool _bAllowNew;
		private string _strFolderSelected = String.Empty;

		public FolderSelectParams(LinkerDocument linkerDocument, bool bAllowNew, bool bAllowHome) {
			_linkerDocument = linkerDocument;
			_bAllowNew = bAllowNew;
			_bAllowHome = bAllowHome;
		}

		public LinkerDocument Document { 
			get { return _linkerDocument; } 
		}

		public bool AllowNew { 
			get { return _bAllowNew; } 
		}
		public bool AllowHome { 
			get { return _bAllowHome; } 
		}
		
		public string FolderSelected { 
			get { return _strFolderSelected; }
			set { _strFolderSelected = value; }
		}
	}
}
