/*
 * Carries the choices made in the export dialog to the document's background export. The
 * constructor binds a document, a link container and a Location. The view model then fills the
 * mutable options: source, source path, selected links, target path, format and the include flags.
 * Those options start as View source, Linker format and every include flag on. StartExportUpdate
 * hands the current values of all these options, in one call, to the document's
 * AsyncUpdate.StartExport.
 */
using System.Collections.Generic;

using Linker.Engine.Exchange;
using Linker.Engine.Actions.Exchange;
using Linker.Engine.Actions.Exchange.Export;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.WPFGUI.WindowViewModel.Export.Params
{
	using Engine.Document;
	using Engine.Navigation;

	using Interfaces;
	
	public class ExportParams
	{
		private readonly LinkerDocument _linkerDocument;
		private readonly ILinkContainer _linkSelector;
		private readonly Location _locationEdit;

		/// <summary>
		/// Null until assigned; the export dialog sets it only for View and Selection sources and
		/// clears it for Document, Folder and Tags.
		/// </summary>
		private List<LinkURL> _listSelected;

		private ExportSource	_exportSource = ExportSource.View;
		private string			_strSourcePath = string.Empty;

		private string			_strTargetPath = string.Empty;

		private ExportFormat	_exportFormat = ExportFormat.Linker;

		private bool			_bIncludeFolders = true;
		private bool			_bIncludeTags = true;
		private bool			_bIncludeNotes = true;
		
		public ExportParams(LinkerDocument linkerDocument, ILinkContainer linkSelector, string strLocation)
		{
			_linkerDocument = linkerDocument;
			_linkSelector = linkSelector;
			// Reads linkerDocument.LinkerStorage at once, so a null document throws here rather
			// than at export time.
			_locationEdit = new Location(_linkerDocument.LinkerStorage, strLocation, false);
		}

		public LinkerDocument Document
		{
			get { return _linkerDocument; }
		}

		public ILinkContainer Selection
		{
			get { return _linkSelector; }
		}

		public Location Location
		{
			get { return _locationEdit; }
		}

		public List<LinkURL> SelectedLinks
		{
			get { return _listSelected; }
			set { _listSelected = value; }
		}

		public ExportSource ExportSource
		{
			get { return _exportSource; }
			set { _exportSource = value; }
		}

		public string SourcePath
		{
			get { return _strSourcePath; }
			set { _strSourcePath = value; }
		}

		public string TargetPath
		{
			get { return _strTargetPath; }
			set { _strTargetPath = value; }
		}

		public ExportFormat ExportFormat
		{
			get { return _exportFormat; }
			set { _exportFormat = value; }
		}

		public bool IncludeFolders
		{
			get { return _bIncludeFolders; }
			set { _bIncludeFolders = value; }
		}
		
		public bool IncludeTags
		{
			get { return _bIncludeTags; }
			set { _bIncludeTags = value; }
		}

		public bool IncludeNotes
		{
			get { return _bIncludeNotes; }
			set { _bIncludeNotes = value; }
		}
		
		/// <summary>
		/// Reads the fields at the moment of the call, so every setter must run first. The returned
		/// tracker follows the running export, and actComplete receives the typed tracker carrying
		/// the ExportResult.
		/// </summary>
		public ITracker StartExportUpdate(System.Action<ITracker<ExportResult>> actComplete)
		{
			return _linkerDocument.AsyncUpdate.StartExport(_listSelected, _exportSource, _strSourcePath, _strTargetPath, _exportFormat, _bIncludeFolders, _bIncludeTags, _bIncludeNotes, actComplete);
		}
	}
}
