/*
 * Backs the auto-file panel. It keeps two tickable lists of rule sets: one is read from the open
 * document's storage, and the other from a per-user folder on disk. It then runs the ticked rule
 * sets over links. OnDocumentChanged wires the list events, creates the document store and loads
 * both lists with their saved ticks. OnDocumentChanging saves the ticks and unwires everything
 * again, so the two must run in pairs. Commands add, rename, open, delete and run rule sets, each
 * choosing the store that matches the list the entry belongs to. A rename works on a clone held
 * from BeginEdit to EndEdit, and the periodic refresh reloads only the shared list, and only when
 * the store no longer matches it.
 */
using Linker.Engine.Actions.Update.Automated;
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFile.Rules.Shared;
using Linker.Engine.AutoFilerStore.Interface;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.Helper;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
{
    /// <summary>
    /// Panel model registered as LinkPanelType.AutoFile. The base class calls the OnDocument*,
    /// OnSelectionChanged and StartRefresh overrides below.
    /// </summary>
    public class SharedAutoFileModel : LinkBaseModel
    {
        #region Enum 

        /// <summary>
        /// Chooses which links ActionAutoFilerExecute hands to the engine.
        /// </summary>
        public enum AutoFilerScope
        {
            /// <summary>
            /// Uses LinkContainer.GetSelectedLinks.
            /// </summary>
            Selected_Links_In_View,
            /// <summary>
            /// Uses LinkContainer.GetAllLinks. This is the default value of _autoFilerScope.
            /// </summary>
            All_Links_In_View,
            /// <summary>
            /// Passes no link list at all (null) to StartAutoFileLinks.
            /// </summary>
            All_Links_In_Document,
        }
        #endregion

        #region Fields

        /// <summary>
        /// Store for rule sets kept in the open document. It is null while no document is loaded,
        /// because it is built in OnDocumentChanged and dropped in OnDocumentChanging.
        /// </summary>
        private IAutoFileStore _autoFilerSourceDocument;
        /// <summary>
        /// Store for rule sets shared across documents, built once in the constructor over the
        /// user's "Auto Filer" folder.
        /// </summary>
        private IAutoFileStore _autoFilerSourceShared;
        /// <summary>
        /// Bound list over _autoFilerSourceDocument. Its ticks are saved under the document setting
        /// "AutoFile/ChecksDocument".
        /// </summary>
        private CheckAutoFilerCollection _viewAutoFilesDocument;
        /// <summary>
        /// Bound list over _autoFilerSourceShared. Its ticks are saved under
        /// "AutoFile/ChecksShared".
        /// </summary>
        private CheckAutoFilerCollection _viewAutoFilesShared;
        /// <summary>
        /// Text of the add box for the document list, kept cleaned by the property setter.
        /// </summary>
        private string _newAutoFilerDocumentName = string.Empty;
        private string _newAutoFilerSharedName = string.Empty;
        /// <summary>
        /// Clone of the entry being renamed, or null when no rename is open. While it is set,
        /// CanAdd and CanChangeCheck are false.
        /// </summary>
        private AutoFilerEntry _autoFilerEditing;
        /// <summary>
        /// The list that raised BeginEdit. EndEdit, CloseEdit and CanSaveEdit all work against this
        /// list, and LoadSettings skips a shared refresh while it is set.
        /// </summary>
        private CheckAutoFilerCollection _viewAutoFilesEditing;
        /// <summary>
        /// Backing value for AutoFileNameEditing.
        /// </summary>
        private string _autoFilerEditingName;
        /// <summary>
        /// While non-null, CanAdd and CanChangeCheck are false, and LoadingMessage and IsLoading
        /// report loading.
        /// </summary>
        private ITracker _trackerLoad;
        /// <summary>
        /// Set while one selection handler clears the other list, so the handler that clearing
        /// triggers returns at once instead of clearing back.
        /// </summary>
        private bool _bSelecting;
        private AutoFilerScope _autoFilerScope = AutoFilerScope.All_Links_In_View;

        #endregion

        #region Construct 

        /// <summary>
        /// The document store is not created here, because it depends on the document and is made
        /// in OnDocumentChanged. Design mode skips AlignModels.
        /// </summary>
        public SharedAutoFileModel(ZoneArea zoneAreaParent)
            : base(zoneAreaParent)
        {
            _viewAutoFilesDocument = new CheckAutoFilerCollection();
            _viewAutoFilesShared = new CheckAutoFilerCollection();

            _autoFilerSourceShared = new AutoFileStoreFileSystem(AppEnvironment.MakeUserSubDirectory("Auto Filer"));
            if (!InDesignMode())
            {
                AlignModels();
            }
        }

        /// <summary>
        /// Drops the references to both stores and both lists after the base disposal runs.
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();

            if (_autoFilerSourceShared != null)
            {
                _autoFilerSourceShared = null;
            }
            if (_autoFilerSourceDocument != null)
            {
                _autoFilerSourceDocument = null;
            }
            if (_viewAutoFilesDocument != null)
            {
                _viewAutoFilesDocument = null;
            }
            if (_viewAutoFilesShared != null)
            {
                _viewAutoFilesShared = null;
            }
            _trackerLoad = null;
        }

        /// <summary>
        /// Any open rename is discarded (CloseEdit(false)) first, so it never outlives the document
        /// it belongs to.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            CloseEdit(false);

            if (LinkerDocument != null)
            {
                // Saves the outgoing document's ticks to that document before its store and
                // handlers are let go.
                SaveSettings();

                // Remove Filers

                _viewAutoFilesDocument.CollectionChanged -= AutoFiles_CollectionChanged;
                // Every handler added in OnDocumentChanged is removed here. Without this, the next
                // document change would add each handler a second time, and each event would then
                // run its handler twice.
                _viewAutoFilesDocument.SelectionChanged -= ViewAutoFilesDocument_SelectionChanged;
                _viewAutoFilesDocument.CheckChanged -= ViewAutoFiles_CheckChanged;
                _viewAutoFilesDocument.BeginEdit -= ViewAutoFiles_BeginEdit;
                _viewAutoFilesDocument.EndEdit -= ViewAutoFiles_EndEdit;

                _viewAutoFilesShared.CollectionChanged -= AutoFiles_CollectionChanged;
                _viewAutoFilesShared.SelectionChanged -= ViewAutoFilesShared_SelectionChanged;

                _viewAutoFilesShared.CheckChanged -= ViewAutoFiles_CheckChanged;
                _viewAutoFilesShared.BeginEdit -= ViewAutoFiles_BeginEdit;
                _viewAutoFilesShared.EndEdit -= ViewAutoFiles_EndEdit;

                // The next document gets a fresh store in OnDocumentChanged.
                _autoFilerSourceDocument = null;
            }
            _trackerLoad = null;

            base.OnDocumentChanging();
        }

        /// <summary>
        /// Wires handlers and builds the store only when a document is present. The property
        /// notices fire either way, so bindings also refresh when the document becomes null.
        /// </summary>
        protected override void OnDocumentChanged()
        {
            if (LinkerDocument != null)
            {
                _viewAutoFilesDocument.CollectionChanged += AutoFiles_CollectionChanged;
                _viewAutoFilesDocument.CheckChanged += ViewAutoFiles_CheckChanged;
                _viewAutoFilesDocument.SelectionChanged += ViewAutoFilesDocument_SelectionChanged;
                _viewAutoFilesDocument.BeginEdit += ViewAutoFiles_BeginEdit;
                _viewAutoFilesDocument.EndEdit += ViewAutoFiles_EndEdit;

                _viewAutoFilesShared.CollectionChanged += AutoFiles_CollectionChanged;
                _viewAutoFilesShared.SelectionChanged += ViewAutoFilesShared_SelectionChanged;

                _viewAutoFilesShared.CheckChanged += ViewAutoFiles_CheckChanged;
                _viewAutoFilesShared.BeginEdit += ViewAutoFiles_BeginEdit;
                _viewAutoFilesShared.EndEdit += ViewAutoFiles_EndEdit;

                // Must exist before LoadSettings(false), which reads the document list from it.
                _autoFilerSourceDocument = new AutoFileStoreStorage(LinkerDocument.LinkerStorage);

                // Full load: the document list, then the shared list, each with the ticks saved in
                // this document.
                LoadSettings(false);
            }

            // The list objects stay the same, but their contents were reloaded, so bindings are
            // told to re-read them.
            RaisePropertyChanged("AutoFilesDocument");
            RaisePropertyChanged("AutoFilesShared");
            RaisePropertyChanged("CanExecute");

            base.OnDocumentChanged();
        }

        #endregion

        #region Properties 

        /// <summary>
        /// Name typed for a new document rule set. The setter stores the cleaned value, so the
        /// bound box shows what CleanAutoFilerNameEdit returned.
        /// </summary>
        public string NewAutoFilerDocumentName
        {
            get => _newAutoFilerDocumentName;
            set
            {
                // Cleaning happens before SetAndNotify, so CanAutoFilerAdd and the duplicate check
                // always see the cleaned name.
                value = AutoFileHelper.CleanAutoFilerNameEdit(value);

                SetAndNotify(ref _newAutoFilerDocumentName, value);
            }
        }

        /// <summary>
        /// The list object is the same for the life of this model; only its contents change.
        /// </summary>
        public CheckAutoFilerCollection AutoFilesDocument => _viewAutoFilesDocument;

        /// <summary>
        /// Same as NewAutoFilerDocumentName, for the shared list.
        /// </summary>
        public string NewAutoFilerSharedName
        {
            get => _newAutoFilerSharedName;
            set
            {
                value = AutoFileHelper.CleanAutoFilerNameEdit(value);

                SetAndNotify(ref _newAutoFilerSharedName, value);
            }
        }

        public CheckAutoFilerCollection AutoFilesShared => _viewAutoFilesShared;

        #endregion

        #region Properties  : Options

        /// <summary>
        /// Items for the scope picker, built from the AutoFilerScope members.
        /// </summary>
        public IEnumerable<ListEntry<AutoFilerScope>> FilerScopeList => Enum<AutoFilerScope>.GetDisplayList();

        /// <summary>
        /// Read only when the execute command runs, so a change affects the next run only.
        /// </summary>
        public AutoFilerScope FilerScope
        {
            get => _autoFilerScope;
            set => SetAndNotify(ref _autoFilerScope, value);
        }

        #endregion

        #region Properties : Bound

        /// <summary>
        /// View model for the renameing group
        /// </summary>
        public AutoFilerEntry AutoFilerRenameing
        {
            // Holds the clone made in ViewAutoFiles_BeginEdit, not the list item itself.
            get => _autoFilerEditing;
            set
            {
                SetAndNotify(ref _autoFilerEditing, value);
                // Keeps the name proxy in step with the entry; a null entry also clears the proxy.
                _autoFilerEditingName = _autoFilerEditing?.Name;
            }
        }

        /// <summary>
        /// Binding proxy for the value of the Group being edited 
        /// </summary>
        public string AutoFileNameEditing
        {
            get => _autoFilerEditingName;
            set
            {
                // The cleaned name goes into the clone only. The list item is unchanged until
                // ViewAutoFiles_EndEdit copies the clone back with UpdateFrom.
                value = AutoFileHelper.CleanAutoFilerNameEdit(value);
                _autoFilerEditing.Name = value;
                SetAndNotify(ref _autoFilerEditingName, value);
            }
        }

        #endregion

        #region Properties : Computed 

        /// <summary>
        /// Can group be added
        /// </summary>
        public bool CanAdd
        {
            // Adding is blocked while loading and while a rename is open.
            get
            {
                if (_trackerLoad != null)
                {
                    return false;
                }

                if (_autoFilerEditing != null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Can groups active state be changed
        /// </summary>
        public bool CanChangeCheck
        {
            // Uses the same two conditions as CanAdd: no load in progress and no rename open.
            get
            {
                if (_trackerLoad != null)
                {
                    return false;
                }

                if (_autoFilerEditing != null)
                {
                    return false;
                }

                return true;
            }
        }

        public bool CanExecute
        {
            // Mirrors CanAutoFilerExecute. ViewAutoFiles_CheckChanged re-raises it whenever a tick
            // changes.
            get
            {
                if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                {
                    return false;
                }

                if (LinkContainer == null)
                {
                    return false;
                }

                // One tick in either list is enough, for example 0 document ticks and 2 shared
                // ticks gives true.
                return _viewAutoFilesDocument.CheckedCount > 0
                    || _viewAutoFilesShared.CheckedCount > 0;
            }
        }


        /// <summary>
        /// The message to show while loading.
        /// </summary>
        public string LoadingMessage
        {
            // Loading takes precedence over an empty link selection. With no load and at least one
            // selected link, the message is empty.
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }

                if (LinkSelection.Links.Count == 0)
                {
                    return "Select one or more links";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Is the source tab loading message to be displayed
        /// </summary>
        public bool IsLoading => _trackerLoad != null
                || LinkSelection.Links.Count == 0;

        #endregion

        #region Public Methods 

        /// <summary>
        /// No-op when no rename is open. Passes the inverse of bSave to the list that raised
        /// BeginEdit.
        /// </summary>
        public void CloseEdit(bool bSave)
        {
            if (_viewAutoFilesEditing != null)
            {
                _viewAutoFilesEditing.CloseEdit(!bSave);
            }
        }

        /// <summary>
        /// The edited name must not belong to a different entry in the same list. The comparison
        /// ignores case under the current culture, so renaming to "music" while another entry is
        /// "Music" gives false. Matching the entry's own ID is allowed, so saving an unchanged name
        /// passes.
        /// </summary>
        public bool CanSaveEdit()
        {
            if (_autoFilerEditing == null)
            {
                return false;
            }
            if (_viewAutoFilesEditing == null)
            {
                return false;
            }

            // Looks only in the list being edited, so the same name may exist in the other list.
            AutoFilerEntry dupView = _viewAutoFilesEditing.Find(t => string.Compare(t.Name, _autoFilerEditing.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
            if (dupView != null && dupView.ID != _autoFilerEditing.ID)
            {
                // Dup name
                return false;
            }

            return true;
        }

        #endregion

        #region Command : CheckAll

        private RelayCommand _cmdCheckAll;
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand CommandCheckAll =>
            _cmdCheckAll ?? (_cmdCheckAll = new RelayCommand(ActionCheckAll, CanCheckAll));

        /// <summary>
        /// Needs only view rights, not update rights, because ticks are view state saved as
        /// document settings.
        /// </summary>
        private void ActionCheckAll(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }

            // The context entry only identifies which list to act on. Its Owner is the list, and
            // every item in it gets ticked.
            CheckAutoFilerCollection filerCollection = ((ItemCheckSync<string, AutoFilerEntry>)ResolveContextAutoFile(objParams))?.Owner
                                                    as CheckAutoFilerCollection;
            filerCollection?.SetCheckedItems((AutoFilerEntry i) => true, true);

        }


        /// <summary>
        /// Enabled only when some item in the context entry's list is unticked, for example 2 of 3
        /// ticked gives true and 3 of 3 gives false.
        /// </summary>
        private bool CanCheckAll(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }

            CheckAutoFilerCollection filerCollection = ((ItemCheckSync<string, AutoFilerEntry>)ResolveContextAutoFile(objParams))?.Owner
                                                as CheckAutoFilerCollection;
            return filerCollection != null && filerCollection.CheckedCount < filerCollection.Count;
        }

        #endregion

        #region Command : CheckNone

        private RelayCommand _cmdCheckNone;
        public ICommand CommandCheckNone =>
            _cmdCheckNone ?? (_cmdCheckNone = new RelayCommand(ActionCheckNone, CanCheckNone));

        /// <summary>
        /// Unticks every item of the list owning the context entry.
        /// </summary>
        private void ActionCheckNone(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }

            CheckAutoFilerCollection filerCollection = ((ItemCheckSync<string, AutoFilerEntry>)ResolveContextAutoFile(objParams))?.Owner
                                                        as CheckAutoFilerCollection;
            filerCollection?.SetCheckedItems((AutoFilerEntry i) => true, false);
        }

        /// <summary>
        /// Enabled while the context entry's list has at least one tick.
        /// </summary>
        private bool CanCheckNone(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }

            CheckAutoFilerCollection filerCollection = ((ItemCheckSync<string, AutoFilerEntry>)ResolveContextAutoFile(objParams))?.Owner
                                                 as CheckAutoFilerCollection;
            return filerCollection != null && filerCollection.CheckedCount > 0;
        }

        #endregion

        #region Command : AutoFiler Add  

        private RelayCommand _cmdAutoFilerAdd;
        public ICommand CommandAutoFilerAdd =>
            _cmdAutoFilerAdd ?? (_cmdAutoFilerAdd = new RelayCommand(ActionAutoFilerAdd, CanAutoFilerAdd));

        /// <summary>
        /// Any parameter value other than "DOCUMENT" targets the shared list and store.
        /// </summary>
        private void ActionAutoFilerAdd(object objParams)
        {
            string strParamView = objParams.GetParameter<string>("DOCUMENT");

            string name;
            CheckAutoFilerCollection filerCollection;
            IAutoFileStore filerSource;

            if (strParamView == "DOCUMENT")
            {
                name = _newAutoFilerDocumentName;
                filerCollection = _viewAutoFilesDocument;
                filerSource = _autoFilerSourceDocument;
            }
            else
            {
                name = _newAutoFilerSharedName;
                filerCollection = _viewAutoFilesShared;
                filerSource = _autoFilerSourceShared;
            }

            // The entry returned by AddNextName is taken out of the list, written to the store,
            // and then added again. The index from that final Add is what locates it for the
            // editor.
            AutoFilerEntry filerEntry = AutoFileCollectionHelper.AddNextName(filerCollection, name);

            filerCollection.Remove(filerEntry);
            filerSource.AddAutoFilerEntry(filerEntry);


            int index = filerCollection.Add(filerEntry);
            // The add box of the list that was used is cleared. Going through the property means
            // its binding is notified.
            if (strParamView == "DOCUMENT")
            {
                NewAutoFilerDocumentName = string.Empty;

            }
            else
            {
                NewAutoFilerSharedName = string.Empty;
            }

            // Stores the ticks before the editor opens.
            SaveSettings();

            // Opens the rule editor on the new entry straight away.
            ShowAutoFilerEdit(filerCollection[index]);
        }

        /// <summary>
        /// Enabled only with update rights, no open rename, and a non-empty name not already in the
        /// target list.
        /// </summary>
        private bool CanAutoFilerAdd(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            string strParamView = objParams.GetParameter<string>("DOCUMENT");

            CheckAutoFilerCollection filerCollection;
            string name;
            if (strParamView == "DOCUMENT")
            {
                name = _newAutoFilerDocumentName;
                filerCollection = _viewAutoFilesDocument;
            }
            else
            {
                name = _newAutoFilerSharedName;
                filerCollection = _viewAutoFilesShared;
            }

            // ContainsName checks only the target list, so a document and a shared rule set may
            // share a name.
            return _autoFilerEditing == null
                && !string.IsNullOrEmpty(name)
                && !filerCollection.ContainsName(name);
        }

        #endregion

        #region Command : AutoFiler Rename

        private RelayCommand _cmdAutoFilerRename;
        public ICommand CommandAutoFilerRename =>
            _cmdAutoFilerRename ?? (_cmdAutoFilerRename = new RelayCommand(ActionAutoFilerRename, CanAutoFilerRename));

        /// <summary>
        /// Only marks the entry as editing. Saving or discarding the new name is handled in
        /// ViewAutoFiles_EndEdit.
        /// </summary>
        private void ActionAutoFilerRename(object objParams)
        {
            ItemCheckSync<string, AutoFilerEntry> itemCheck = ResolveContextAutoFile(objParams);

            if (itemCheck != null)
            {
                itemCheck.IsEditing = true;
            }
        }

        private bool CanAutoFilerRename(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return HaveContextAutoFile(objParams);
        }

        #endregion

        #region Command : AutoFiler Edit

        private RelayCommand _cmdAutoFilerEdit;
        public ICommand CommandAutoFilerEdit =>
            _cmdAutoFilerEdit ?? (_cmdAutoFilerEdit = new RelayCommand(ActionAutoFilerEdit, CanAutoFilerEdit));

        /// <summary>
        /// Ticks are saved first, then the inline rule editor is opened on the resolved entry.
        /// </summary>
        private void ActionAutoFilerEdit(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            ItemCheckSync<string, AutoFilerEntry> itemCheck = ResolveContextAutoFile(objParams);

            SaveSettings();
            ShowAutoFilerEdit(itemCheck);
        }

        private bool CanAutoFilerEdit(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return HaveContextAutoFile(objParams);
        }

        #endregion

        #region Command : AutoFiler Execute 

        private RelayCommand _cmdAutoFilerExecute;
        public ICommand CommandAutoFilerExecute =>
            _cmdAutoFilerExecute ?? (_cmdAutoFilerExecute = new RelayCommand(ActionAutoFilerExecute, CanAutoFilerExecute));


        /// <summary>
        /// Runs the ticked rule sets from both lists in one pass, document ones first, then shared
        /// ones.
        /// </summary>
        private void ActionAutoFilerExecute(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            if (LinkContainer == null)
            {
                return;
            }
            List<AutoFiler> lstAutoFilers = new List<AutoFiler>();

            AutoFiler autoFiler;
            foreach (AutoFilerEntry viewItem in _viewAutoFilesDocument.GetCheckedItems())
            {
                // Each rule set is loaded from the store its list belongs to. One that fails to
                // load, or has no rules, is left out.
                autoFiler = _autoFilerSourceDocument.LoadAutoFiler(viewItem.ID);
                if (autoFiler != null && autoFiler.Rules.Count > 0)
                {
                    lstAutoFilers.Add(autoFiler);
                }
            }

            foreach (AutoFilerEntry viewItem in _viewAutoFilesShared.GetCheckedItems())
            {
                autoFiler = _autoFilerSourceShared.LoadAutoFiler(viewItem.ID);
                if (autoFiler != null && autoFiler.Rules.Count > 0)
                {
                    lstAutoFilers.Add(autoFiler);
                }
            }

            IEnumerable<LinkURL> linkInfos = null;

            // The executor is given the combined list even if every rule set was left out.
            FilerExecutor autoFilerExe = new FilerExecutor(lstAutoFilers);

            switch (_autoFilerScope)
            {
                case AutoFilerScope.Selected_Links_In_View:
                    linkInfos = LinkContainer.GetSelectedLinks().Select(l => new LinkURL(l));
                    break;
                case AutoFilerScope.All_Links_In_View:
                    linkInfos = LinkContainer.GetAllLinks().Select(l => new LinkURL(l));
                    break;
                // All_Links_In_Document leaves linkInfos as null.
                default:
                    // AutoFilerScope.All_Links_In_Document:
                    break;
            }

            // The update runs asynchronously, and AsyncAutoFileComplete is the callback passed for
            // its completion.
            LinkerDocument.AsyncUpdate.StartAutoFileLinks(autoFilerExe, linkInfos, true, AsyncAutoFileComplete);
        }

        /// <summary>
        /// The async auto file has completed
        /// </summary>
        private void AsyncAutoFileComplete(ITracker<AutoFileLinksResult> obj)
        {

        }

        /// <summary>
        /// Same test as the CanExecute property: update rights, a link container, and at least one
        /// tick in either list.
        /// </summary>
        private bool CanAutoFilerExecute(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            if (LinkContainer == null)
            {
                return false;
            }

            return _viewAutoFilesDocument.CheckedCount > 0
                || _viewAutoFilesShared.CheckedCount > 0;
        }

        #endregion

        #region Command : AutoFiler Remove

        private RelayCommand _cmdAutoFilerDelete;
        public ICommand CommandAutoFilerDelete =>
            _cmdAutoFilerDelete ?? (_cmdAutoFilerDelete = new RelayCommand(ActionAutoFilerDelete, CanAutoFilerDelete));

        /// <summary>
        /// Asks for confirmation through the mediator. The receiver sets msg.Proceed, and the
        /// delete goes ahead only when it is true.
        /// </summary>
        private void ActionAutoFilerDelete(object objParams)
        {
            ItemCheckSync<string, AutoFilerEntry> itemCheck = ResolveContextAutoFiles(objParams);
            MsgActionConfirmSingle msg = new MsgActionConfirmSingle { Name = "Confirm Delete", Message = "Are you sure you want to delete this Auto Filer?" };
            ZoneApplication.Current.Mediator.SendOne(this, msg);
            if (msg.Proceed)
            {
                CheckAutoFilerCollection filerCollection = itemCheck.Owner as CheckAutoFilerCollection;
                if (filerCollection != null)
                {
                    IAutoFileStore filerSource;
                    // The owning list decides the store: the document list maps to the document
                    // store, and anything else to the shared store.
                    if (filerCollection == _viewAutoFilesDocument)
                    {
                        filerSource = _autoFilerSourceDocument;
                    }
                    else
                    {
                        filerSource = _autoFilerSourceShared;
                    }
                    // The entry leaves the store first, then the list, by the entry's ID.
                    filerSource.RemoveAutoFilerEntry(itemCheck.ID);
                    filerCollection.Remove(itemCheck.Model);

                }
            }
        }

        /// <summary>
        /// Enabled with update rights plus a context entry as defined by HaveContextAutoFiles.
        /// </summary>
        private bool CanAutoFilerDelete(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            return HaveContextAutoFiles(objParams);
        }

        #endregion

        #region Command : AutoFiler Save 

        private RelayCommand _cmdAutoFilerSave;
        public ICommand CommandAutoFilerSave =>
           _cmdAutoFilerSave ?? (_cmdAutoFilerSave = new RelayCommand(ActionAutoFilerSave, CanAutoFilerSave));

        /// <summary>
        /// Closes the open rename with bSave true; ViewAutoFiles_EndEdit does the storing.
        /// </summary>
        private void ActionAutoFilerSave(object obj)
        {
            CloseEdit(true);
        }

        /// <summary>
        /// Enabled only when CanSaveEdit passes, so a duplicate name blocks saving.
        /// </summary>
        private bool CanAutoFilerSave(object obj)
        {
            return CanSaveEdit();
        }

        #endregion

        #region Command : AutoFiler Cancel Save

        private RelayCommand _cmdAutoFilerSaveCancel;
        /// <summary>
        /// Created without a can-execute test, so cancel is always enabled.
        /// </summary>
        public ICommand CommandAutoFilerSaveCancel =>
           _cmdAutoFilerSaveCancel ?? (_cmdAutoFilerSaveCancel = new RelayCommand(ActionAutoFilerSaveCancel));

        /// <summary>
        /// Closes the open rename with bSave false.
        /// </summary>
        private void ActionAutoFilerSaveCancel(object obj)
        {
            CloseEdit(false);
        }

        #endregion

        #region Source Model Methods 

        public override LinkPanelType PanelType => LinkPanelType.AutoFile;

        public override DisplayElements Elements => DisplayElements.AutoFile_Any;

        /// <summary>
        /// The panel is refreshed at this frequency, and each refresh checks the shared list against
        /// disk.
        /// </summary>
        public override int Frequency => 750;

        /// <summary>
        /// Every refresh reloads only the shared list. The document list is loaded only on a
        /// document change.
        /// </summary>
        public override void StartRefresh(DisplayElements displayElements)
        {
            LoadSettings(true);
        }

        #endregion

        #region AutoFiler Methods 

        /// <summary>
        /// With no parameter, the command needs exactly one selected entry in either list. With a
        /// parameter, that parameter must be an ItemCheckSync entry.
        /// </summary>
        private bool HaveContextAutoFile(object objParams)
        {
            if (!HaveDocument)
            {
                return false;
            }

            if (objParams == null)
            {
                return (_viewAutoFilesDocument.SelectedCount == 1
                        || _viewAutoFilesShared.SelectedCount == 1);
            }

            return objParams is ItemCheckSync<string, AutoFilerEntry>;
        }

        /// <summary>
        /// With no parameter, the document list wins. For example, one selected document entry is
        /// returned even if the shared list also had one selected. Two selected in the document
        /// list falls through to the shared list.
        /// </summary>
        private ItemCheckSync<string, AutoFilerEntry> ResolveContextAutoFile(object objParams)
        {
            if (!HaveDocument)
            {
                return null;
            }

            if (objParams == null)
            {
                if (_viewAutoFilesDocument.SelectedCount == 1)
                {
                    return _viewAutoFilesDocument.FirstSelectedEntry();
                }

                if (_viewAutoFilesShared.SelectedCount == 1)
                {
                    return _viewAutoFilesShared.FirstSelectedEntry();
                }

                return null;
            }

            // A parameter of any other type gives null.
            return objParams as ItemCheckSync<string, AutoFilerEntry>;
        }



        #endregion

        #region AutoFiler Multi  

        /// <summary>
        /// Unlike HaveContextAutoFile, the no-parameter case counts only document list selections,
        /// and any count above zero is accepted.
        /// </summary>
        private bool HaveContextAutoFiles(object objParams)
        {
            if (!HaveDocument)
            {
                return false;
            }

            if (objParams == null)
            {
                return _viewAutoFilesDocument.SelectedCount > 0;
            }

            return objParams is ItemCheckSync<string, AutoFilerEntry>;

        }

        /// <summary>
        /// With no parameter, returns the first selected document entry only.
        /// </summary>
        private ItemCheckSync<string, AutoFilerEntry> ResolveContextAutoFiles(object objParams)
        {
            if (!HaveDocument)
            {
                return null;
            }

            if (objParams == null)
            {
                return _viewAutoFilesDocument.FirstSelectedEntry();
            }

            if (objParams is ItemCheckSync<string, AutoFilerEntry> itemCheck)
            {
                return itemCheck;
            }

            return null;
        }
        #endregion

        #region Selection

        /// <summary>
        /// A change of link selection discards any open rename before the base handling runs.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            CloseEdit(false);
            base.OnSelectionChanged();
        }

        #endregion

        #region Event Collection Handliers

        private void AutoFiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
        }

        /// <summary>
        /// Selecting in the document list clears the shared list's selection, so at most one list
        /// has a selection while a document is loaded.
        /// </summary>
        private void ViewAutoFilesDocument_SelectionChanged(BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectChangeSyncEventArgs<string, AutoFilerEntry> args)
        {
            if (_bSelecting)
            {
                return;
            }

            // A single selected entry discards any open rename before the other list is cleared.
            if ((sender as CheckAutoFilerCollection).SelectedCount == 1)
            {
                CloseEdit(false);
            }
            // Guarded, because clearing the shared list raises
            // ViewAutoFilesShared_SelectionChanged, which would otherwise clear this list in turn.
            _bSelecting = true;

            _viewAutoFilesShared.SelectAllItems(false);
            _bSelecting = false;
        }

        /// <summary>
        /// Mirror of ViewAutoFilesDocument_SelectionChanged: selecting in the shared list clears
        /// the document list's selection.
        /// </summary>
        private void ViewAutoFilesShared_SelectionChanged(BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectChangeSyncEventArgs<string, AutoFilerEntry> args)
        {
            if (_bSelecting)
            {
                return;
            }

            if ((sender as CheckAutoFilerCollection).SelectedCount == 1)
            {
                CloseEdit(false);
            }

            _bSelecting = true;
            _viewAutoFilesDocument.SelectAllItems(false);
            _bSelecting = false;
        }

        /// <summary>
        /// Changing a tick discards any open rename and updates CanExecute, which depends on the
        /// tick counts.
        /// </summary>
        private void ViewAutoFiles_CheckChanged(BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundCheckChangeSyncEventArgs<string, AutoFilerEntry> args)
        {
            CloseEdit(false);

            RaisePropertyChanged("CanExecute");
        }

        /// <summary>
        /// Edits go to a clone, so the listed entry is untouched until the rename is saved. CanAdd
        /// and CanChangeCheck are re-raised so the UI disables them while renaming.
        /// </summary>
        private void ViewAutoFiles_BeginEdit(BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectEditSyncEventArgs<string, AutoFilerEntry> args)
        {
            _viewAutoFilesEditing = sender as CheckAutoFilerCollection;
            AutoFilerRenameing = (AutoFilerEntry)args.Item.Model.Clone();
            RaisePropertyChanged("CanAdd");
            RaisePropertyChanged("CanChangeCheck");
        }

        /// <summary>
        /// Finds the original entry by the clone's ID in the list that raised the event. On cancel,
        /// a new entry is thrown away. On save, the clone's values are copied into the original and
        /// it is written to the matching store.
        /// </summary>
        private void ViewAutoFiles_EndEdit(BoundItemCollectionSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> sender, BoundSelectEditSyncEventArgs<string, AutoFilerEntry> args)
        {
            if (_autoFilerEditing != null)
            {
                // Auto Filer
                CheckAutoFilerCollection filerCollection = sender as CheckAutoFilerCollection;
                // If the original is gone, the clone is just dropped.
                AutoFilerEntry groupOrg = filerCollection.Find(_autoFilerEditing.ID);
                if (groupOrg != null)
                {
                    if (args.Cancelled)
                    {
                        // Throw away the added group 
                        if (groupOrg.IsNew())
                        {
                            filerCollection.Remove(groupOrg);
                        }
                    }
                    else
                    {
                        DisplayElements updateElements = DisplayElements.AutoFile_Any;
                        // Copies the edited values from the clone into the listed entry.
                        groupOrg.UpdateFrom(_autoFilerEditing);

                        IAutoFileStore filerSource;
                        if (filerCollection == _viewAutoFilesDocument)
                        {
                            filerSource = _autoFilerSourceDocument;
                        }
                        else
                        {
                            filerSource = _autoFilerSourceShared;
                        }

                        // Save back to original
                        filerCollection.Remove(groupOrg);
                        // A new entry is added to the store; an existing one is updated there. An
                        // update also asks views to refresh AutoFile_Styles.
                        if (groupOrg.IsNew())
                        {
                            filerSource.AddAutoFilerEntry(groupOrg);
                        }
                        else
                        {
                            filerSource.UpdateAutoFilerEntry(groupOrg);
                            updateElements |= DisplayElements.AutoFile_Styles;
                        }


                        // Re-adding after the store call puts the updated entry back in the list.
                        filerCollection.Add(groupOrg);
                        // Every zone listener is told to refresh the auto-file display, plus
                        // styles when an existing entry changed.
                        Zone.Mediator.SendAll(this, new MsgRefreshView(updateElements));
                    }
                }

                // Close Editing
                _autoFilerEditing = null;
            }
            // Cleared even when no clone was held, so a later CloseEdit does nothing.
            _viewAutoFilesEditing = null;

            RaisePropertyChanged("CanAdd");
            RaisePropertyChanged("CanChangeCheck");
        }

        /// <summary>
        /// Opens the inline rule set editor for an entry, together with the store of the list that
        /// owns it. A null entry or one without a CheckAutoFilerCollection owner opens nothing.
        /// </summary>
        private void ShowAutoFilerEdit(ItemCheckSync<string, AutoFilerEntry> itemCheck)
        {
            CheckAutoFilerCollection owner = itemCheck?.Owner as CheckAutoFilerCollection;

            if (owner != null)
            {
                IAutoFileStore filerSource;
                if (owner == _viewAutoFilesDocument)
                {
                    filerSource = _autoFilerSourceDocument;
                }
                else
                {
                    filerSource = _autoFilerSourceShared;
                }

                // The editor receives the listed model itself, not a clone.
                AutoFileEditParams editSource = new AutoFileEditParams(this.LinkerDocument, filerSource, itemCheck.Model);

                ViewManager.ShowViewInline<WindowEditRuleSetModel>(this,
                        re =>
                        {
                            re.EditSource = editSource;
                        }
                        );
            }
        }

        #endregion

        #region Settings Methods 

        /// <summary>
        /// With sharedOnly false, reloads the document list and both lists' ticks from the document
        /// settings. With sharedOnly true (a refresh), reloads only the shared list and keeps its
        /// current ticks.
        /// </summary>
        private void LoadSettings(bool sharedOnly)
        {
            if (!sharedOnly)
            {
                _viewAutoFilesDocument.Clear();
                if (_autoFilerSourceDocument != null)
                {
                    _viewAutoFilesDocument.Load(_autoFilerSourceDocument.FetchAutoFilerEntrys());
                }
                // An empty setting leaves the ticks as Load left them.
                SetChecks(_viewAutoFilesDocument, LinkerDocument.GetSetting<string>("AutoFile/ChecksDocument", string.Empty));
            }

            // A refresh leaves the list alone while a rename is open or when the stored rule sets
            // match the listed ones, so ticks and selection are kept.
            var sharedEntries = _autoFilerSourceShared.FetchAutoFilerEntrys().ToList();
            // The refresh is skipped when counts match and every stored ID is listed under the
            // same name. For example, stored {A:"x", B:"z"} against listed {A:"x", B:"y"} differs
            // at B and reloads.
            if (sharedOnly && (_viewAutoFilesEditing != null
                || (sharedEntries.Count == _viewAutoFilesShared.Count
                    && sharedEntries.All(e => _viewAutoFilesShared.Find(e.ID)?.Name == e.Name))))
            {
                return;
            }
            // A refresh carries over the current ticks rather than the saved ones.
            string checksShared = sharedOnly
                ? GetChecks(_viewAutoFilesShared)
                : LinkerDocument.GetSetting<string>("AutoFile/ChecksShared", string.Empty);

            // Clearing and reloading drops the list's selection, which is why an unchanged store
            // returns above.
            _viewAutoFilesShared.Clear();
            if (_viewAutoFilesShared != null)
            {
                _viewAutoFilesShared.Load(sharedEntries);
            }
            // Ticks are matched by name. In the example above, a tick on "y" is lost once B is
            // renamed to "z".
            SetChecks(_viewAutoFilesShared, checksShared);
        }

        /// <summary>
        /// Ticks are stored as names, not IDs, in the current document's settings. Two entries with
        /// the same name in one list therefore tick together on load.
        /// </summary>
        private void SaveSettings()
        {
            LinkerDocument.UpdateSetting<string>("AutoFile/ChecksDocument", GetChecks(_viewAutoFilesDocument));
            LinkerDocument.UpdateSetting<string>("AutoFile/ChecksShared", GetChecks(_viewAutoFilesShared));
        }

        /// <summary>
        /// Decodes the JSON set of names and ticks each entry whose name is in it. A null or empty
        /// string does nothing.
        /// </summary>
        private void SetChecks(CheckAutoFilerCollection autoFilerView, string checkNames)
        {
            HashSet<string> setCheckNames;
            if (!string.IsNullOrEmpty(checkNames))
            {
                setCheckNames = JSON.Decode<HashSet<string>>(checkNames);
                autoFilerView.SetCheckedItems((AutoFilerEntry item) => setCheckNames.Contains(item.Name));
            }

        }
        /// <summary>
        /// Encodes the ticked names as a JSON set. For example, ticked "Music" and "Docs" become a
        /// two-name set, and a repeated name is kept once.
        /// </summary>
        private string GetChecks(CheckAutoFilerCollection autoFilerView)
        {
            return JSON.Encode(new HashSet<string>(autoFilerView.GetCheckedItems().Select(item => item.Name)));
        }
        #endregion

    }
}
