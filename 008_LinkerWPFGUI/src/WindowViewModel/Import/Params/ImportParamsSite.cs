using System;

using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections;

namespace Linker.WPFGUI.WindowViewModel.Import.Params
{
	using Engine.Document;
	using Engine.Navigation;

	/// <summary>
	/// Holds the document and location a site import goes into, and the links of the site the
	/// dialog returns. The links are placed in the folder of the location.
	/// </summary>
	public class ImportParamsSite
	{
		private readonly LinkerDocument _linkerDocument;
		private readonly Location _locationEdit;

		private ReadOnlySet<LinkEx> _setLinksChecked;

		public ImportParamsSite(LinkerDocument linkerDocument, string strLocation)
		{
			_linkerDocument = linkerDocument;
			_locationEdit = new Location(_linkerDocument.LinkerStorage, strLocation, false);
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
		/// The links of the site to import.
		/// </summary>
		public ReadOnlySet<LinkEx> LinksChecked
		{
			get { return _setLinksChecked; }
			set { _setLinksChecked = value; }
		}

		/// <summary>
		/// Starts the import of the links into the folder of the location.
		/// </summary>
		public ITracker StartImportUpdate(Action<ITracker<ImportUpdateResult>> actComplete)
		{
			return _linkerDocument.AsyncUpdate.StartImportUpdate(_setLinksChecked, _locationEdit.FolderPath, string.Empty, actComplete);
		}
	}
}
