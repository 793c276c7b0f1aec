/*
 * Drives a four-page export wizard. SelectSource leads to SelectFolder or SelectTags only when the
 * source is Folder or Tags, then to SelectTarget. The Next and Previous commands move between
 * pages. The constructor loads options from ViewSettings. Assigning Parameters gives the folder
 * and tag pickers their document and picks a default source. Changes to the source or to the
 * picked folders or tags set a dirty flag, so entering the target page rebuilds a suggested file
 * path. Completing with "Export" saves the options back to ViewSettings and copies them into the
 * ExportParams.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

using Linker.Engine.Exchange;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections.TreeNamed;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.WPFGUI.Messages;

namespace Linker.WPFGUI.WindowViewModel.Export
{
	using ComponentViewModel;
	using Params;
	
	public class WindowExportExternalModel : LinkerWindowViewModel
	{
		/// <summary>
		/// PageIndex exposes these ordinals, so reordering the members changes the index values the
		/// page raises.
		/// </summary>
		public enum ExportPage
		{
			SelectSource,
			SelectFolder,
			SelectTags,
			SelectTarget,
		}

		private ExportParams _exportParams;
		private ExportPage _exportPage;
		private string _strExportDescription;

		private string _strExportMessage;
		private string _strFilePath;

		/// <summary>
		/// Set when the source or the picked folders or tags change. It is consumed when
		/// CurrentPage enters SelectTarget, where the suggested path is rebuilt once.
		/// </summary>
		private bool _updateFilePath;

		private TreeRoot<Engine.Exchange.Model.LinkEx> _listLinksAnchor;

		#region Settings Variables
		
		private ExportSource _exportSource = ExportSource.View;
		private ExportFormat _exportFormat = ExportFormat.Linker;
		private ExportTarget _exportTarget = ExportTarget.File;

		private bool _bIncludeSubFolders = true;
		private bool _bIncludeFolderTree = true;
		private bool _bIncludeTags = true;
		private bool _bIncludeNotes = true;
		#endregion

		private readonly FolderSelectMultiModel _folderSelectMulti;
		private readonly TagSelectModel _tagSelect;

		private RelayCommand _relayCmdBrowseFile;
		private RelayCommand _relayCmdPrevious;
		private RelayCommand _relayCmdNext;
		
		#region Init Methods
		/// <summary>
		/// SettingsLoad runs before the pickers exist and writes fields directly, so no change
		/// notifications fire during construction.
		/// </summary>
		public WindowExportExternalModel()
		{
			SettingsLoad();

			_folderSelectMulti = new FolderSelectMultiModel();
			_tagSelect = new TagSelectModel();

			_folderSelectMulti.FoldersSelected.CollectionChanged += FoldersSelected_CollectionChanged;
			_tagSelect.TagsSelected.CollectionChanged += TagsSelected_CollectionChanged;
		}
		#endregion
		
		#region Disposal Methods
		/// <summary>
		/// Unsubscribes from the picker collections. It also sets Parameters to null, which clears
		/// the pickers' parameters before base disposal.
		/// </summary>
		protected override void DisposeObject()
		{
			_folderSelectMulti.FoldersSelected.CollectionChanged -= FoldersSelected_CollectionChanged;
			_tagSelect.TagsSelected.CollectionChanged -= TagsSelected_CollectionChanged;

			Parameters = null;

			base.DisposeObject();
		}
		#endregion

		public ExportParams Parameters
		{
			get { return _exportParams; }
			set
			{
				if (!Equals(_exportParams, value))
				{
					// The old pickers' parameters are released before the new document's are
					// attached.
					if (_exportParams != null)
					{
						_folderSelectMulti.Parameters = null;
						_tagSelect.Parameters = null;
					}

					_exportParams = value;

					if (_exportParams != null)
					{
						_folderSelectMulti.Parameters = new FolderSelectMultiParams(_exportParams.Document, false);
						_tagSelect.Parameters = new TagSelectParams(_exportParams.Document, false);
					}

					// The source is chosen again on every assignment, overriding any loaded
					// setting. Selection wins if anything is selected, then View if the container
					// holds links, otherwise Folder. For example, a selection count of 0 with 5
					// links gives View, and null Parameters gives Folder.
					if (SourceSelectionEnabled)
						ExportSource = ExportSource.Selection;
					else if (SourceViewEnabled)
						ExportSource = ExportSource.View;
					else
						ExportSource = ExportSource.Folder;

					RaisePropertyChanged(nameof(SourceSelectionEnabled));
					RaisePropertyChanged(nameof(SourceViewEnabled));

					RaisePropertyChanged(nameof(FolderSelectMulti));
					RaisePropertyChanged(nameof(TagSelect));

					UpdateMessage();
				}
			}
		}

		public int PageIndex
		{
			get { return (int)_exportPage; }
		}

		public ExportPage CurrentPage
		{
			get { return _exportPage; }
			set
			{
				if (SetAndNotify(ref _exportPage, value))
				{
					// The flag is cleared before FilePath is assigned, so later returns to the
					// target page keep a path the user edited unless the source or picks change
					// again.
					if(_exportPage == ExportPage.SelectTarget && _updateFilePath)
					{
						_updateFilePath = false;

						FilePath = MakeExportPath();
					}

					RaisePropertyChanged(nameof(ExportTitle));
					RaisePropertyChanged(nameof(PageIndex));

					UpdateMessage();
				}
			}
		}
		
		public string ExportTitle
		{
			get
			{
				// The title is derived from the enum member name, so renaming a page changes the
				// text shown.
				string strExport = _exportPage.ToString().AddSpace();

				return strExport;
			}
		}

		public string ExportDescription
		{
			get { return _strExportDescription; }
			set { SetAndNotify(ref _strExportDescription, value); }
		}

		public string ExportMessage
		{
			get { return _strExportMessage; }
			set
			{
				if(SetAndNotify(ref _strExportMessage, value))
					RaisePropertyChanged(nameof(ShowExportMessage));
			}
		}

		public bool ShowExportMessage
		{
			get { return !string.IsNullOrEmpty(_strExportMessage); }
		}

		public ExportSource ExportSource
		{
			get { return _exportSource; }
			set
			{
				// Any real source change marks the suggested path for rebuilding on the next entry
				// to SelectTarget.
				if (SetAndNotify(ref _exportSource, value))
					_updateFilePath = true;
			}
		}
		
		/// <summary>
		/// Both availability checks are false without parameters or a link container. View requires
		/// LinkCount &gt; 0, while Selection requires SelectionCount &gt; 0.
		/// </summary>
		public bool SourceViewEnabled
		{
			get
			{
				if (_exportParams == null)
					return false;
				if (_exportParams.Selection == null)
					return false;
				return _exportParams.Selection.LinkCount > 0;
			}
		}

		public bool SourceSelectionEnabled
		{
			get
			{
				if (_exportParams == null)
					return false;
				if (_exportParams.Selection == null)
					return false;
				return _exportParams.Selection.SelectionCount > 0;
			}
		}

		public ExportFormat ExportFormat
		{
			get { return _exportFormat; }
			set
			{
				if(SetAndNotify(ref _exportFormat, value))
				{
					// Reassigning the same value reruns CleanExportName under the new format, so
					// the existing path is adapted to it.
					FilePath = FilePath;

					RaisePropertyChanged(nameof(EnableIncludeFolderTree));
					RaisePropertyChanged(nameof(EnableIncludeNotes));
				}
			}
		}
		
		public ExportTarget ExportTarget
		{
			get { return _exportTarget; }
			set
			{
				if(SetAndNotify(ref _exportTarget, value))
				{
					// Switching between file and clipboard output discards any loaded anchor tree.
					AnchorLinks = null;

					RaisePropertyChanged(nameof(FilePathEnabled));
				}
			}
		}

		public string FilePath
		{
			get { return _strFilePath; }
			set
			{
				// Every assignment is cleaned for the format current at that moment, so the format
				// must be set before the path.
				string strValue = ExchangeProcessor.CleanExportName(_exportFormat, value);
				
				SetAndNotify(ref _strFilePath, strValue);
			}
		}

		public bool FilePathEnabled
		{
			get { return _exportTarget == ExportTarget.File; }
		}

		public bool IncludeSubFolders
		{
			get { return _bIncludeSubFolders; }
			set { SetAndNotify(ref _bIncludeSubFolders, value); }
		}

		public bool IncludeFolderTree
		{
			get { return _bIncludeFolderTree; }
			set { SetAndNotify(ref _bIncludeFolderTree, value); }
		}

		public bool EnableIncludeFolderTree
		{
			get
			{
				// The folder tree option is offered only for HTML, HTMLNetScape and XML.
				return   _exportFormat == ExportFormat.HTML
					  || _exportFormat == ExportFormat.HTMLNetScape 
				      || _exportFormat == ExportFormat.XML;
			}
		}

		public bool EnableIncludeNotes
		{
			get { return _exportFormat != ExportFormat.HTMLNetScape; }
		}

		public bool IncludeTags
		{
			get { return _bIncludeTags; }
			set { SetAndNotify(ref _bIncludeTags, value); }
		}

		public bool IncludeNotes
		{
			get { return _bIncludeNotes; }
			set { SetAndNotify(ref _bIncludeNotes, value); }
		}

		public TreeRoot<Engine.Exchange.Model.LinkEx> AnchorLinks
		{
			get { return _listLinksAnchor; }
			set
			{
				if (!Equals(_listLinksAnchor, value))
				{
					_listLinksAnchor = value;

					RaisePropertyChanged(nameof(AnchorLinks));
				}
			}
		}

		public FolderSelectMultiModel FolderSelectMulti
		{
			get { return _folderSelectMulti; }
		}

		public TagSelectModel TagSelect
		{
			get { return _tagSelect; }
		}

		#region IDialogEvent Methods
		
		/// <summary>
		/// Only "Export" saves the settings, fills the ExportParams and returns true. Any other
		/// parameter returns false. Settings are saved before UpdateReturnParams.
		/// </summary>
		public bool? CompleteOperation(string parameter)
		{
			if (parameter == "Export")
			{
				SettingsSave();

				UpdateReturnParams();

				return true;
			}
			return false;
		}

		public bool CanCompleteOperation(string parameter)
		{
			// Parameters other than "Export" are always allowed. "Export" requires the target page
			// and a valid destination, and Dest_IsValid also updates ExportMessage as a side
			// effect.
			return parameter != "Export" || (_exportPage == ExportPage.SelectTarget && Dest_IsValid());
		}

		#endregion

		#region Commands


		public RelayCommand CommandBrowseFile
		{
			get { return _relayCmdBrowseFile ?? (_relayCmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile)); }
		}

		public RelayCommand CommandPrevious
		{
			get { return _relayCmdPrevious ?? (_relayCmdPrevious = new RelayCommand(ActionPrevious, ActionCanPrevious)); }
		}

		public RelayCommand CommandNext
		{
			get { return _relayCmdNext ?? (_relayCmdNext = new RelayCommand(ActionNext, ActionCanNext)); }
		}

		#endregion

		#region Command Execution Methods

		private void ActionBrowseFile(object objParams)
		{
			string strFilter;

			strFilter = "All Files (*.*)|*.*";

			// The format's filter is prepended so it becomes the dialog's default. Formats without
			// a case offer only "All Files".
			switch (_exportFormat)
			{
				case ExportFormat.Linker:
					strFilter = "WebLynx Exchange File (*.lnkxch)|*.lnkxch|" + strFilter;
					break;
				case ExportFormat.HTML:
				case ExportFormat.HTMLNetScape:
				case ExportFormat.Content:
					strFilter = "HTML Documents (*.htm,*.html)|*.htm;*.html|" + strFilter;
					break;
				case ExportFormat.XML:
					strFilter = "XML Document (*.xml)|*.xml|" + strFilter;
					break;
			}

			if (_exportTarget == ExportTarget.File)
			{
				MsgShowSaveFile msgShowSaveFile = new MsgShowSaveFile
				{
					Title = "Export Link File",
					Filter = strFilter,
					FileName = FilePath
				};

				// FilePath changes only when the mediator delivered the message and the user
				// confirmed. The chosen name then passes through the format cleaning in the
				// setter.
				if (ZoneApplication.Current.Mediator.SendOne(this, msgShowSaveFile) && msgShowSaveFile.Proceed)
				{
					FilePath = msgShowSaveFile.FileName;
				}
			}
		}

		private bool ActionCanBrowseFile(object objParam)
		{
			if(_exportTarget == ExportTarget.File)
				return true;

			return false;
		}

		private void ActionPrevious(object objParams)
		{
			// Mirrors ActionNext: from the target page it returns to whichever page the current
			// source passed through.
			switch (_exportPage)
			{
				case ExportPage.SelectFolder:
				case ExportPage.SelectTags:
					CurrentPage = ExportPage.SelectSource;
					break;
				case ExportPage.SelectTarget:
					switch (_exportSource)
					{
						case ExportSource.View:
						case ExportSource.Selection:
						case ExportSource.Document:
						case ExportSource.Construct:
							CurrentPage = ExportPage.SelectSource;
							break;
						case ExportSource.Folder:
							CurrentPage = ExportPage.SelectFolder;
							break;
						case ExportSource.Tags:
							CurrentPage = ExportPage.SelectTags;
							break;
					}
					break;
			}
		}


		private bool ActionCanPrevious(object objParam)
		{
			switch (_exportPage)
			{
				case ExportPage.SelectFolder:
				case ExportPage.SelectTags:
				case ExportPage.SelectTarget:
					return true;
			}

			return false;
		}


		private void ActionNext(object objParam)
		{
			switch (_exportPage)
			{
				case ExportPage.SelectSource:
					switch (_exportSource)
					{
						case ExportSource.View:
						case ExportSource.Selection:
						case ExportSource.Document:
						case ExportSource.Construct:
							CurrentPage = ExportPage.SelectTarget;
							break;
						case ExportSource.Folder:
							CurrentPage = ExportPage.SelectFolder;
							break;
						case ExportSource.Tags:
							CurrentPage = ExportPage.SelectTags;
							break;
					}
					break;
				case ExportPage.SelectFolder:
					CurrentPage = ExportPage.SelectTarget;
					break;
				case ExportPage.SelectTags:
					CurrentPage = ExportPage.SelectTarget;
					break;
			}
		}


		/// <summary>
		/// Returns false without parameters and on the target page, where "Export" completes the
		/// dialog instead. On the source page it also clears any pending message.
		/// </summary>
		private bool ActionCanNext(object objParam)
		{
			if (_exportParams == null)
				return false;

			switch (_exportPage)
			{
				case ExportPage.SelectSource:
					ExportMessage = string.Empty;
					return true;
				case ExportPage.SelectFolder:
					return Source_Selected();
				case ExportPage.SelectTags:
					return Source_Selected();
				case ExportPage.SelectTarget:
					return false;
			}

			return false;

		}

		/// <summary>
		/// Folder and Tags need at least one picked entry, and the warning is set when none is.
		/// Other sources always pass. The picker Parameters are non-null here because ActionCanNext
		/// has already checked _exportParams.
		/// </summary>
		private bool Source_Selected()
		{
			switch (_exportSource)
			{
				case ExportSource.Folder:
					if (_folderSelectMulti.Parameters.FoldersSelected.Count == 0)
					{
						ExportMessage = "At least one folder needs to be selected";
						return false;
					}
					break;
				case ExportSource.Tags:
					if (_tagSelect.Parameters.TagsSelected.Count == 0)
					{
						ExportMessage = "At least one tag needs to be selected";
						return false;
					}
					break;
			}

			ExportMessage = string.Empty;
			return true;
		}

		/// <summary>
		/// Clipboard output is always valid with an empty message. For a file, the overwrite
		/// warning replaces the invalid-path error text but does not change the result, so an
		/// existing valid file returns true with a warning.
		/// </summary>
		private bool Dest_IsValid()
		{
			bool bResult;

			bResult = true;

			string strError = string.Empty;

			if (_exportTarget == ExportTarget.File)
			{
				if (!ExchangeProcessor.ExportPathIsValid(_exportFormat, _strFilePath))
				{
					strError = "A valid file needs to be chosen";
					bResult = false;
				}

				if (File.Exists(_strFilePath))
				{
					strError = "The file '" + _strFilePath + "' exists and will be overwritten";
				}
			}

			ExportMessage = strError;

			return bResult;
		}
		
		private void FoldersSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_updateFilePath = true;
		}

		private void TagsSelected_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			_updateFilePath = true;
		}
		#endregion

		#region Message Management Methods

		private void UpdateMessage()
		{
			switch (_exportPage)
			{
				case ExportPage.SelectSource:
					ExportDescription = "Choose the source of the links to export";
					break;
				case ExportPage.SelectFolder:
					ExportDescription = "Select a folder containing the links to export";
					break;
				case ExportPage.SelectTags:
					ExportDescription = "Select the tags attached to the links to export";
					break;
				case ExportPage.SelectTarget:
					ExportDescription = "Choose the export output format and options";
					break;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Uses the directory of the current path, or the Personal folder when there is none or it
		/// does not exist (Directory.Exists(null) is false). The base name is the document's file
		/// name without its extension, plus a source suffix, and Document adds none. For example,
		/// document "Links.xyz" with folders "A", "" and "B" gives "Links - A, B", since empty
		/// entries are skipped and i counts only appended ones.
		/// </summary>
		private string MakeExportPath()
		{
			string strResult = string.IsNullOrEmpty(_strFilePath) ? null : Path.GetDirectoryName(_strFilePath);

			System.Text.StringBuilder sbExportFile = new System.Text.StringBuilder();

			int i = 0;

			if(!Directory.Exists(strResult))
				strResult = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

			sbExportFile.Append(Path.GetFileNameWithoutExtension(_exportParams.Document.FileName));

			switch (_exportSource)
			{
				case ExportSource.Selection:
					sbExportFile.Append(" - Selection");
					break;

				case ExportSource.View:
					sbExportFile.Append(" - View");
					break;

				case ExportSource.Construct:
					sbExportFile.Append(" - Landing Zone");
					break;

				case ExportSource.Folder:

					foreach (string strFolder in _folderSelectMulti.Parameters.FoldersSelected)
					{
						if (!string.IsNullOrEmpty(strFolder))
						{
							if (i==0)
								sbExportFile.Append(" - ");
							else
								sbExportFile.Append(", ");

							sbExportFile.Append(strFolder);

							i++;
						}
					}

					break;

				case ExportSource.Tags:

					foreach (string strFolder in _tagSelect.Parameters.TagsSelected)
					{
						if (!string.IsNullOrEmpty(strFolder))
						{
							if (i == 0)
								sbExportFile.Append(" - ");
							else
								sbExportFile.Append(", ");

							sbExportFile.Append(strFolder);

							i++;
						}
					}

					break;
			}

			// No extension is added here. The caller assigns the result to FilePath, whose setter
			// applies CleanExportName for the format.
			strResult = Path.Combine(strResult, sbExportFile.ToString().CleanFileName("-"));

			return strResult;
		}

		#endregion

		#region Settings Methods
		/// <summary>
		/// Each key must match SettingsSave. The path flag is set only when the stored file exists,
		/// so the first entry to the target page then replaces that path with a generated name in
		/// the same folder. A missing stored file is kept as it is.
		/// </summary>
		private void SettingsLoad()
		{
			_exportSource = ViewSettings.GetValue<ExportSource>("Source", ExportSource.View);
			_exportFormat = ViewSettings.GetValue<ExportFormat>("Format", ExportFormat.Linker);
			_exportTarget = ViewSettings.GetValue<ExportTarget>("Target", ExportTarget.File);

			_strFilePath = ViewSettings.GetValue<string>("FilePath", string.Empty);

			_bIncludeSubFolders = ViewSettings.GetValue<bool>("IncludeSubFolders", true);
			_bIncludeFolderTree = ViewSettings.GetValue<bool>("IncludeFolderTree", true);
			_bIncludeTags = ViewSettings.GetValue<bool>("IncludeTags", true );
			_bIncludeNotes = ViewSettings.GetValue<bool>("IncludeNotes", true );

			_updateFilePath = File.Exists(_strFilePath);
		}

		private void SettingsSave()
		{
			ViewSettings["Source"] = _exportSource;
			ViewSettings["Format"] = _exportFormat;
			ViewSettings["Target"] = _exportTarget;

			ViewSettings["FilePath"] = _strFilePath;

			ViewSettings["IncludeSubFolders"] = _bIncludeSubFolders;
			ViewSettings["IncludeFolderTree"] = _bIncludeFolderTree;
			ViewSettings["IncludeTags"] = _bIncludeTags;
			ViewSettings["IncludeNotes"] = _bIncludeNotes;
		}

		/// <summary>
		/// Construct has no case, so SelectedLinks and SourcePath keep whatever the ExportParams
		/// already held. Clipboard output sends a null target path.
		/// </summary>
		private void UpdateReturnParams()
		{
			_exportParams.ExportSource = _exportSource;

			switch (_exportSource)
			{
				case ExportSource.Document:
				
					_exportParams.SelectedLinks = null;
					_exportParams.SourcePath = null;
					break;
				
				case ExportSource.Selection:

					// Selection snapshots only the selected links, while View below snapshots
					// every link in the container. Both are converted to LinkURL at completion
					// time.
					_exportParams.SelectedLinks = _exportParams.Selection.GetSelectedLinks().Select(l => new LinkURL(l)).ToList();
					_exportParams.SourcePath = null;
					break;
				
				case ExportSource.View:
				
					_exportParams.SelectedLinks = _exportParams.Selection.GetAllLinks().Select(l => new LinkURL(l)).ToList();
					_exportParams.SourcePath = null;
					break;

				case ExportSource.Folder:
					
					_exportParams.SelectedLinks = null;
					_exportParams.SourcePath = _folderSelectMulti.Parameters.MakeFolderPath();
					break;

				case ExportSource.Tags:

					_exportParams.SelectedLinks = null;
					_exportParams.SourcePath = _tagSelect.Parameters.MakeTagPath();
					break;
			}
			
			switch (_exportTarget)
			{
				case ExportTarget.Clipboard:
					
					_exportParams.TargetPath = null;
					break;

				case ExportTarget.File:

					_exportParams.TargetPath = FilePath;
					break;
			}

			_exportParams.ExportFormat = _exportFormat;

			// IncludeFolders receives the folder tree option.
			_exportParams.IncludeFolders = IncludeFolderTree;
			_exportParams.IncludeTags = IncludeTags;
			_exportParams.IncludeNotes = IncludeNotes;
		}

		#endregion
	}
}
