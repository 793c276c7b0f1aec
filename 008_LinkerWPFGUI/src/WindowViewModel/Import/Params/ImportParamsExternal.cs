using System;

using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;

namespace Linker.WPFGUI.WindowViewModel.Import.Params
{
	using Engine.Document;
	using Engine.Navigation;

	/// <summary>
	/// Holds the document and location an external import starts from (none for an import into a
	/// new document), and the links, folder, tags and new document path the dialog returns.
	/// </summary>
	public class ImportParamsExternal
	{
		private readonly LinkerDocument _linkerDocument;
		private readonly Location _locationEdit;

		private ReadOnlySet<LinkEx> _setLinksChecked;
		private string _strFolderSelected;
		private string _strTagsSelected;
		private string _strNewDocumentPath;

		/// <summary>
		/// An import into a new document; the dialog returns its path.
		/// </summary>
		public ImportParamsExternal()
		{
		}

		/// <summary>
		/// An import into an open document, starting at the given location.
		/// </summary>
		public ImportParamsExternal(LinkerDocument linkerDocument, string strLocation)
		{
			_linkerDocument = linkerDocument;
			_locationEdit = new Location(_linkerDocument.LinkerStorage, strLocation, false);
		}

		public bool HaveDocument
		{
			get { return _linkerDocument != null; }
		}

		public LinkerDocument Document
		{
			get { return _linkerDocument; }
		}

		public Location Location
		{
			get { return _locationEdit; }
		}

		/// <summary>
		/// The source the dialog opens on when InitialPath is given.
		/// </summary>
		public ImportSource InitialMode { get; set; } = ImportSource.File;

		/// <summary>
		/// A path the dialog starts with for InitialMode; null keeps the saved source.
		/// </summary>
		public string InitialPath { get; set; }

		public ReadOnlySet<LinkEx> LinksChecked
		{
			get { return _setLinksChecked; }
			set { _setLinksChecked = value; }
		}

		public string FolderSelected
		{
			get { return _strFolderSelected; }
			set { _strFolderSelected = value; }
		}

		public string TagsSelected
		{
			get { return _strTagsSelected; }
			set { _strTagsSelected = value; }
		}

		/// <summary>
		/// The path of the new document to import into.
		/// </summary>
		public string NewDocumentPath
		{
			get { return _strNewDocumentPath; }
			set { _strNewDocumentPath = value; }
		}

		/// <summary>
		/// Starts the import of the ticked links into the given document; null when there is no
		/// document.
		/// </summary>
		public ITracker StartImportUpdate(LinkerDocument linkerDocument, Action<ITracker<ImportUpdateResult>> actComplete)
		{
			if (linkerDocument == null)
				return null;

			return linkerDocument.AsyncUpdate.StartImportUpdate(_setLinksChecked, _strFolderSelected, _strTagsSelected, actComplete);
		}
	}
}
