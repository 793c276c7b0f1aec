using System;
using System.Collections.Generic;

using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;

namespace Linker.WPFGUI.WindowViewModel.Import.Params
{
	using Engine.Document;

	/// <summary>
	/// Holds the exchange files and open documents offered to the exchange import dialog, and the
	/// target, links, folder and tags it returns. The dialog writes the return fields before
	/// StartImportUpdate reads them.
	/// </summary>
	public class ImportParamsExchange
	{
		private readonly List<string> _lstExchangeFiles;
		private readonly List<LinkerDocument> _lstDocuments;

		private LinkerDocument _linkerDocumentTarget;
		private ReadOnlySet<LinkEx> _setLinksChecked;
		private string _strFolderSelected;
		private string _strTagsSelected;

		public ImportParamsExchange(List<string> lstExchangeFiles, List<LinkerDocument> lstDocuments)
		{
			_lstExchangeFiles = lstExchangeFiles;
			_lstDocuments = lstDocuments;
		}

		/// <summary>
		/// The exchange files to offer; null offers none.
		/// </summary>
		public List<string> ExchangeFiles
		{
			get { return _lstExchangeFiles; }
		}

		/// <summary>
		/// The open documents the user may pick as target.
		/// </summary>
		public List<LinkerDocument> Documents
		{
			get { return _lstDocuments; }
		}

		/// <summary>
		/// The document the links are imported into.
		/// </summary>
		public LinkerDocument TargetDocument
		{
			get { return _linkerDocumentTarget; }
			set { _linkerDocumentTarget = value; }
		}

		/// <summary>
		/// The links ticked in the preview.
		/// </summary>
		public ReadOnlySet<LinkEx> LinksChecked
		{
			get { return _setLinksChecked; }
			set { _setLinksChecked = value; }
		}

		/// <summary>
		/// The folder path the links are placed under.
		/// </summary>
		public string FolderSelected
		{
			get { return _strFolderSelected; }
			set { _strFolderSelected = value; }
		}

		/// <summary>
		/// The tag path applied to the links.
		/// </summary>
		public string TagsSelected
		{
			get { return _strTagsSelected; }
			set { _strTagsSelected = value; }
		}

		/// <summary>
		/// Starts the import of the ticked links into the target document; null when there is no
		/// target.
		/// </summary>
		public ITracker StartImportUpdate(Action<ITracker<ImportUpdateResult>> actComplete = null)
		{
			if (_linkerDocumentTarget == null)
				return null;

			return _linkerDocumentTarget.AsyncUpdate.StartImportUpdate(_setLinksChecked, _strFolderSelected, _strTagsSelected, actComplete);
		}
	}
}
