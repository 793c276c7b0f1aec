/*
 * View model for a panel that lists the notes of the selected links in the current document and
 * lets each note be copied, sent to the auto-file rule editor or edited inline. Selection changes
 * and dispatcher refreshes call StartFetchNotes, which starts an asynchronous read held in
 * _trackerLoad. Its completion is moved onto the WPF dispatcher, where results from a replaced
 * tracker are dropped and a pending reprocess starts the fetch again. One note at a time is
 * edited, with its draft kept in TextEditing until CloseEdit either writes it back and starts an
 * update or throws it away.
 */
#region

using System;
using System.Collections.Generic;
using Linker.Engine.Actions.Read;
using Linker.Engine.Actions.Update.LinksContent;
using Linker.Engine.Exchange;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Model.Composite;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;

#endregion

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
{
	public class LinkNotesModel : LinkBaseModel
	{
		#region Fields

		private List<LinkNote> _listNotes;

		private LinkNote _linkNoteEditing;

		private string _strTextEditing;

		private ITracker _trackerLoad;

		/// <summary>
		/// Set when a fetch is asked for while one is running; the running result is then stored
		/// silently and a new fetch starts in its place.
		/// </summary>
		private bool _bReprocess;

		#endregion

		#region Construction and Destruction

		public LinkNotesModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
		{
			// In the designer there is no document to work with, so alignment is skipped.
			if (InDesignMode()) return;

			AlignModels();
		}

		protected override void DisposeObject()
		{
			// With the tracker cleared, a later completion fails the ReferenceEquals check in
			// SyncFetchNotesComplete and changes nothing.
			_trackerLoad = null;

			base.DisposeObject();
		}

		#endregion

		#region Public Bindings

		public List<LinkNote> DocumentNotes
		{
			get => _listNotes;
			private set => SetAndNotify(ref _listNotes, value, nameof(DocumentNotes));
		}

		public LinkNote NoteEditing
		{
			get => _linkNoteEditing;
			private set
			{
				if (!SetAndNotify(ref _linkNoteEditing, value, nameof(NoteEditing))) return;

				RaisePropertyChanged(nameof(IsViewing));
				RaisePropertyChanged(nameof(IsEditing));
			}
		}

		public bool IsEditing => _linkNoteEditing != null;
		public bool IsViewing => _linkNoteEditing == null;

		public string TextEditing
		{
			get => _strTextEditing;
			set => SetAndNotify(ref _strTextEditing, value, nameof(TextEditing));
		}

		public string LoadingMessage
		{
			get
			{
				if (_trackerLoad != null) return "Loading...";

				return LinkSelection.Links.Count == 0 ? "Select one or more links" : string.Empty;
			}
		}

		/// <summary>
		/// Also true when no links are selected, matching the prompt LoadingMessage shows in that
		/// case.
		/// </summary>
		public bool IsLoading => (_trackerLoad != null) || (LinkSelection.Links.Count == 0);

		#endregion

		#region Actions

		protected override void OnDocumentChanging()
		{
			// Any open edit is discarded; clearing the tracker makes a fetch still running for the
			// old document be ignored when it completes.
			CloseEdit(false);

			_trackerLoad = null;

			base.OnDocumentChanging();
		}

		protected override void OnDocumentChanged()
		{
			// Going through the setters raises change notifications, so bound views empty out for
			// the new document.
			NoteEditing   = null;
			DocumentNotes = null;

			base.OnDocumentChanged();
		}

		protected override void OnSelectionChanged()
		{
			// An open edit is saved, not discarded, before the notes for the new selection are
			// fetched.
			CloseEdit(true);
			StartFetchNotes();

			base.OnSelectionChanged();
		}

		#endregion

		#region Commands

		public RelayCommand CommandUseInAutoFile
		{
			get
			{
				if (_cmdUseInAutoFile == null)
					_cmdUseInAutoFile = new RelayCommand(ActionUseInAutoFile, CanUseInAutoFile);

				return _cmdUseInAutoFile;
			}
		}

		public RelayCommand CommandCopy
		{
			get
			{
				if (_cmdCopy == null)
					_cmdCopy = new RelayCommand(ActionCopy, CanCopy);

				return _cmdCopy;
			}
		}

		public RelayCommand CommandCopyAll
		{
			get
			{
				if (_cmdCopyAll == null)
					_cmdCopyAll = new RelayCommand(ActionCopyAll, CanCopyAll);

				return _cmdCopyAll;
			}
		}

		public RelayCommand CommandOpenEdit
		{
			get
			{
				if (_cmdOpenEdit == null)
					_cmdOpenEdit = new RelayCommand(ActionOpenEdit, CanOpenEdit);

				return _cmdOpenEdit;
			}
		}

		public RelayCommand CommandCloseEdit
		{
			get
			{
				if (_cmdCloseEdit == null)
					_cmdCloseEdit = new RelayCommand(ActionCloseEdit);

				return _cmdCloseEdit;
			}
		}

		#region Action Methods

		private RelayCommand _cmdUseInAutoFile;

		private RelayCommand _cmdCopy;

		private RelayCommand _cmdCopyAll;

		private RelayCommand _cmdOpenEdit;

		private RelayCommand _cmdCloseEdit;

		private void ActionCopy(object objParam)
		{
			// All the per-note commands stay inert until a fetch has stored a list, checked both
			// here and in the matching Can methods.
			if (_listNotes == null) return;

			if (objParam is LinkNote note)
			{
				InteractiveExchange.SetClipboardText(note.ToLinkExchange().AsText(), false);
			}
		}

		private bool CanCopy(object objParam)
		{
			if (_listNotes == null) return false;
			if (!(objParam is LinkNote note)) return false;

			return !string.IsNullOrEmpty(note.Note);
		}

		private void ActionUseInAutoFile(object objParam)
		{
			if (_listNotes == null) return;

			if (objParam is LinkNote note)
			{
				var autoFileParams = new AutoFileEditParams(LinkerDocument);

				var appMain = Zone.Registery.Locate<WindowMainModel>();

				autoFileParams.ScratchText = (note.ToLinkExchange()).AsText();

				ViewManager.ShowViewInline<WindowEditRuleSetModel>(appMain, re => re.EditSource = autoFileParams);
			}
		}

		private bool CanUseInAutoFile(object objParam)
		{
			if (_listNotes == null) return false;
			if (!(objParam is LinkNote note)) return false;

			return !string.IsNullOrEmpty(note.Note);
		}

		private void ActionCopyAll(object obj)
		{
			// Relies on CanCopyAll to keep a null or empty list from reaching the clipboard
			// helper.
			InteractiveExchange.NotesToClipBoard(LinkerDocument, _listNotes);
		}

		private bool CanCopyAll(object obj)
		{
			if (_listNotes == null) return false;

			return _listNotes.Count > 0;
		}

		private void ActionOpenEdit(object objParam)
		{
			if (objParam is LinkNote note)
			{
				// The field is set directly because the NoteEditing setter raises nothing when the
				// same note is reopened; the three notifications below always fire. The text is
				// copied so the note changes only on save.
				_linkNoteEditing = note;
				TextEditing      = string.IsNullOrEmpty(_linkNoteEditing.Note) ? string.Empty : _linkNoteEditing.Note;

				RaisePropertyChanged(nameof(NoteEditing));
				RaisePropertyChanged(nameof(IsViewing));
				RaisePropertyChanged(nameof(IsEditing));
			}
		}

		private bool CanOpenEdit(object objParam)
		{
			if (_listNotes == null) return false;

			return (objParam is LinkNote);
		}

		private void ActionCloseEdit(object obj)
		{
			var strMode = obj as string;

			// Only the string "S" saves; any other value, or a non-string, discards the draft.
			CloseEdit(strMode == "S");
		}

		#endregion

		#endregion

		#region Implement Dispatcher

		public override LinkPanelType            PanelType => LinkPanelType.Notes;
		public override Engine.Constant.DisplayElements Elements  => Engine.Constant.DisplayElements.LinkNotes;
		public override int                      Frequency => 300;

		public override void StartRefresh(Engine.Constant.DisplayElements displayElements)
		{
			this.StartFetchNotes();
		}

		#endregion

		#region Loading Data (Refresh Mechanisms)

		private void StartFetchNotes()
		{
			if (!HaveDocument) return;

			if (_trackerLoad == null)
			{
				_bReprocess  = false;
				// For example, with three links selected this reads their notes; LoadingMessage
				// then shows "Loading..." until the callback runs.
				_trackerLoad = LinkerDocument.AsyncRead.StartFetchNotes(LinkSelection.Links, AsyncFetchNotesComplete);

				RaisePropertyChanged("LoadingMessage");
				RaisePropertyChanged("IsLoading");

				return;
			}

			// The cancelled tracker is still the current one, so when its callback arrives it
			// matches, sees _bReprocess and starts a fresh fetch.
			_trackerLoad.Cancel();
			_bReprocess = true;
		}

		private void AsyncFetchNotesComplete(ITracker<FetchNotesResult> tracker)
		{
			var del = new Action<ITracker<FetchNotesResult>>(SyncFetchNotesComplete);
			// The callback may arrive on another thread; BeginInvoke queues the work so fields and
			// notifications are touched only on the UI thread.
			System.Windows.Application.Current.Dispatcher.BeginInvoke(del, tracker);
		}

		private void SyncFetchNotesComplete(ITracker<FetchNotesResult> tracker)
		{
			/*
			 * This may not be the current tracker and could have been replaced. Everything will be processed
			 * but won't update
			 */
			if (!ReferenceEquals(tracker, _trackerLoad)) return;

			_trackerLoad = null;

			var result = tracker.Result;

			// Stored without notification; on a reprocess the UI keeps its old binding until the
			// following fetch completes.
			_listNotes = result.Notes;

			if (_bReprocess)
			{
				StartFetchNotes();

				return;
			}

			RaisePropertyChanged("DocumentNotes");
			RaisePropertyChanged("LoadingMessage");
			RaisePropertyChanged("IsLoading");
		}

		#endregion

		#region Support

		private void CloseEdit(bool saveChanges)
		{
			if (_linkNoteEditing != null)
			{
				if (saveChanges)
				{
					_linkNoteEditing.Note = TextEditing;

					// No completion callback is given, so the result of the update is not observed
					// here.
					LinkerDocument.AsyncUpdate.StartUpdateLinkNote(_linkNoteEditing, null);
				}
			}

			// State is reset and notifications raised every time, even when nothing was being
			// edited.
			TextEditing      = null;
			_linkNoteEditing = null;

			RaisePropertyChanged("NoteEditing");
			RaisePropertyChanged("IsViewing");
			RaisePropertyChanged("IsEditing");
		}

		#endregion
	}
}
