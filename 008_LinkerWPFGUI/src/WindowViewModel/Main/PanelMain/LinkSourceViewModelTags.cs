/*
 * Drives the tag panel of a link source. It binds a SelectTagsCollection to the view, and a
 * TagSource built over that collection fills it from the current document. It also exposes
 * commands to select, add, rename, delete, merge, copy or move tags to construct, and open their
 * links in a browser. When the document is swapped, OnDocumentChanging saves any pending edit and
 * unhooks the collection events, and OnDocumentChanged hands the new document to TagSource and
 * hooks them again. A rename works on a clone: BeginEdit copies the tag into TagEditing, and
 * EndEdit copies it back or discards it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Linker.Engine.Actions.ReadDelta;
using Linker.Engine.Actions.Update.Construct;
using Linker.Engine.Actions.Update.Tag;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Helper;
using Linker.Engine.Model;
using Linker.Engine.Shared;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Model.Helper;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.FolderSelect;
using Linker.WPFGUI.WindowViewModel.FolderSelect.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
    /// <summary>
    /// Passes the parent's Zone to the base, so mediator messages and registry lookups here go
    /// through the same zone as the parent LinkSourceViewModel.
    /// </summary>
    public class LinkSourceViewModelTags : LinkerDocumentViewModel, ISourceLinkTags, IRefreshable
    {
        /// <summary>
        /// The parent is told about every selection change, so its own commands can re-evaluate.
        /// </summary>
        private readonly LinkSourceViewModel _linkSourceViewModel;
        /// <summary>
        /// Built over _viewTags and fills it from the document. It is disposed and nulled in
        /// DisposeObject.
        /// </summary>
        private TagSource _tagSource;
        private SelectTagsCollection _viewTags;
        /// <summary>
        /// A clone of the tag under edit, not the instance held in the collection. Null means no
        /// edit is in progress. Its changes reach the collection only when EndEdit runs without
        /// cancellation.
        /// </summary>
        private Tag _tagEditing;
        private string _tagNameEditing;
        /// <summary>
        /// Built lazily on first get. Setting it back to null makes the next get rebuild it, which
        /// is how MsgRefreshBrowsers takes effect.
        /// </summary>
        private List<BrowserSourceAction> _browsersAvailable;
        private readonly DisplayColorCollection _displayColors = DisplayColorCollection.Instance;
        /// <summary>
        /// While non-null, CanAdd is false and IsLoading is true. It is cleared on document change
        /// and on dispose.
        /// </summary>
        private ITracker _trackerLoad;

        #region Constructors
        /// <summary>
        /// The collection must exist before TagSource, because TagSource is constructed over it.
        /// </summary>
        public LinkSourceViewModelTags(LinkSourceViewModel linkSourceViewModel) : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            _viewTags = new SelectTagsCollection();
            _tagSource = new TagSource(_viewTags);

            Zone.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);

            // Model alignment is skipped in the designer, where no live zone services are
            // expected.
            if (!BaseCoreViewModel.InDesignMode())
                AlignModels();
        }

        /// <summary>
        /// Runs the base disposal first, then disposes TagSource. Because _viewTags is nulled
        /// afterwards, CloseEdit checks it for null.
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();

            if (_tagSource != null)
            {
                _tagSource.Dispose();
                _tagSource = null;
            }

            if (_viewTags != null)
                _viewTags = null;

            _trackerLoad = null;
        }

        #endregion
        #region Private Methods.
        /// <summary>
        /// Shows the folder-select dialog inline over the main window model found in the zone
        /// registry. It returns the chosen path only when the dialog result is exactly true; a
        /// false or null result gives null.
        /// </summary>
        private string FetchDestFolderPath()
        {
            string szDestPath = null;
            FolderSelectParams parameters = null;

            // Use the parent to view the dialog.
            WindowMainModel mainWindowModel = Zone.Registery.Locate<WindowMainModel>();

            parameters = new FolderSelectParams(LinkerDocument, true, true);
            if (ViewManager.ShowViewInline(mainWindowModel, (WindowFolderSelectModel re) => re.Parameters = parameters) == true)
                szDestPath = parameters.FolderSelected;

            return szDestPath;
        }

        /// <summary>
        /// With a null parameter the selection is used, and exactly one tag must be selected: two
        /// selected tags give false. A tag-row wrapper passed as the parameter is accepted as is,
        /// and any other object type fails. With no document it returns false.
        /// </summary>
        private bool HaveContextTag(object objParams)
        {
            if (!HaveDocument)
                return false;

            if (objParams == null)
                return _viewTags.SelectedCount == 1;
            if (objParams is ItemEditSync<Guid, Tag>)
                return true; // The view context's tag.

            return false;
        }
        
        /// <summary>
        /// Mirrors HaveContextTag. It returns the single selected entry, or the parameter cast to a
        /// tag wrapper; a non-wrapper parameter, or a selection count other than one, gives null.
        /// </summary>
        private ItemEditSync<Guid, Tag> ResolveContextTag(object objParams)
        {
            if (!HaveDocument)
                return null;

            if (objParams == null)
            {
                if (_viewTags.SelectedCount == 1)
                    return _viewTags.FirstSelectedEntry();
            }
            else
                return objParams as ItemEditSync<Guid, Tag>;

            return null;
        }

        /// <summary>
        /// Same rules as HaveContextTag, except that any non-zero selection count is enough when
        /// the parameter is null.
        /// </summary>
        private bool HaveContextTags(object objParams)
        {
            if (!HaveDocument)
                return false;

            if (objParams == null)
                return _viewTags.SelectedCount > 0;
            if (objParams is ItemEditSync<Guid, Tag>)
                return true; // The view context's tag.

            return false;
        }

        /// <summary>
        /// Returns a snapshot list, so later selection changes do not alter it. A parameter row
        /// that is itself selected expands to the whole selection: with A and B selected, acting on
        /// B gives [A, B], while acting on an unselected C gives only [C]. A null document or an
        /// unrecognised parameter gives null.
        /// </summary>
        private IList<ItemEditSync<Guid, Tag>> ResolveContextTags(object objParams)
        {
            if (!HaveDocument)
                return null;

            if (objParams == null)
            {
                return _viewTags.GetSelected().ToList();
            }
            else
            {
                ItemEditSync<Guid, Tag> bindEditTag;
                if ((bindEditTag = objParams as ItemEditSync<Guid, Tag>) != null)
                {
                    if (bindEditTag.IsSelected)
                        return _viewTags.GetSelected().ToList();
                    return new List<ItemEditSync<Guid, Tag>> { bindEditTag };
                }
            }

            return null;
        }
        #endregion
        #region Document Processing
        /// <summary>
        /// The pending edit is saved against the old document before anything is detached. Events
        /// are removed only when an old document existed, which matches OnDocumentChanged adding
        /// them only for a non-null document.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            CloseEdit(true);

            // Only if there was an old document.
            if (LinkerDocument != null)
            {
                _viewTags.CollectionChanged -= Tags_CollectionChanged;
                _viewTags.SelectionChanged -= _viewTags_SelectionChanged;
                _viewTags.BeginEdit -= _viewTags_BeginEdit;
                _viewTags.EndEdit -= _viewTags_EndEdit;
            }

            // Drops the load tracker so that IsLoading and CanAdd do not carry over to the next
            // document.
            _trackerLoad = null;

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // TagSource receives the new document, which may be null, before the collection events
            // are hooked.
            _tagSource.LinkerDocument = LinkerDocument;

            // Only if there is an document.
            if (LinkerDocument != null)
            {
                _viewTags.CollectionChanged += Tags_CollectionChanged;
                _viewTags.SelectionChanged += _viewTags_SelectionChanged;
                _viewTags.BeginEdit += _viewTags_BeginEdit;
                _viewTags.EndEdit += _viewTags_EndEdit;
            }

            // Update the tags.
            RaisePropertyChanged(nameof(Tags));

            base.OnDocumentChanged();
        }
        #endregion
        #region Properties
        /// <summary>
        /// The same collection instance is kept for the view model's lifetime. OnDocumentChanged
        /// raises the change notification so bindings refresh their content.
        /// </summary>
        public SelectTagsCollection Tags => _viewTags;

        public IEnumerable<Tag> TagsSelected => _viewTags.GetSelectedItems();

        public DisplayColorCollection DisplayColors => _displayColors;

        public Tag TagEditing
        {
            get => _tagEditing;
            // SetAndNotify reports only TagEditing. The cached name is refreshed directly from the
            // new value, without a TagNameEditing notification.
            set
            {
                SetAndNotify(ref _tagEditing, value);
                _tagNameEditing = _tagEditing?.Name;
            }
        }

        public bool IsEditing => _tagEditing != null;

        public string TagNameEditing
        {
            get => _tagNameEditing;
            // Valid only while an edit is in progress, because the cleaned name is written
            // straight into the clone in _tagEditing. The cleaned value, not the raw input, is
            // what gets stored and notified.
            set
            {
                value = TagHelper.CleanTagNameEdit(value);
                _tagEditing.Name = value;
                SetAndNotify(ref _tagNameEditing, value);
            }
        }

        public bool CanAdd
        {
            // False while loading or editing. BeginEdit and EndEdit raise its change notification
            // so the view re-queries it.
            get
            {
                // Be default we are always able to add.
                if (_trackerLoad != null)
                    return false;

                if (_tagEditing != null)
                    return false;

                return true;
            }
        }

        public bool IsLoading => _trackerLoad != null;

        public List<BrowserSourceAction> BrowsersAvailable
        {
            // Each installed browser becomes an action wired to the two-argument ActionLinkOpen
            // and CanLinkOpen overloads, so a menu entry opens the context tags in that specific
            // browser.
            get
            {
                if (_browsersAvailable == null)
                {
                    ILinkerResourceService linkerResource = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _browsersAvailable = linkerResource.InstalledBrowsers.Select(brw => new BrowserSourceAction(brw, ActionLinkOpen, CanLinkOpen)).ToList();
                }

                return _browsersAvailable;
            }
        }
        #endregion
        #region Public Methods.

        /// <summary>
        /// Selects the tags whose name is in the set. Only when SetSelectedItems reports true does
        /// Selection_Check run, so that a non-empty collection ends up with at least one selected
        /// tag.
        /// </summary>
        public bool MoveTo(HashSet<string> tagNames)
        {
            if (_viewTags.SetSelectedItems(tag => tagNames.Contains(tag.Name)))
            {
                Selection_Check();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The flag is inverted into the collection's cancel argument: true saves and false
        /// cancels. The actual work happens in the EndEdit handler.
        /// </summary>
        public void CloseEdit(bool bSave)
        {
            if (_viewTags != null)
                _viewTags.CloseEdit(!bSave);
        }

        /// <summary>
        /// Blocks saving only when another tag, with a different ID, already has the same name
        /// under a case-insensitive current-culture compare. For example, editing "work" while
        /// "Work" exists under another ID gives false, but matching the tag's own ID passes.
        /// </summary>
        public bool CanSaveEdit()
        {
            // Must be editing to save.
            if (!IsEditing)
                return false;

            // We cannot have a duplicate entry.
            Tag existing = _viewTags.Find(t => String.Compare(t.Name, _tagEditing.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
            if (existing != null)
            {
                if (existing.ID != _tagEditing.ID)
                    return false;
            }

            return true;
        }
        #endregion
        #region IDropable
        public bool DropSupportsMove()
        {
            return true;
        }

        /// <summary>
        /// Drops are handled only on a tag row; the exchange target is the location built from that
        /// tag. Drops on other elements, or without update rights, are ignored.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return;

            // Start an exchange.
            ItemEditSync<Guid, Tag> bindEditTag;
            if ((bindEditTag = element as ItemEditSync<Guid, Tag>) != null)
                InteractiveExchange.StartExchange(dataObject, LinkerDocument, bindEditTag.Model.MakeLocation());
        }

        /// <summary>
        /// Requires update rights, a tag row as the target, and data the exchange recognises.
        /// </summary>
        public bool CanDropData(IDataObject dataObject, IDropableElement element)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;

            return element is ItemEditSync<Guid, Tag> && InteractiveExchange.HasExchangeData(dataObject);
        }
        #endregion
        #region ICommands
        #region CommandSelectAll
        private RelayCommand _cmdSelectAll;

        /// <summary>
        /// Each command is created lazily on first access and cached, so the view always binds the
        /// same instance.
        /// </summary>
        public ICommand CommandSelectAll => _cmdSelectAll ?? (_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll));

        private void ActionSelectAll(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
                return;

            _viewTags.SelectAllItems(true);
        }

        /// <summary>
        /// Enabled only while some tag is unselected: 3 of 3 selected gives false, and so does an
        /// empty collection, since 0 &lt; 0 is false.
        /// </summary>
        private bool CanSelectAll(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
                return false;

            return _viewTags.SelectedCount < _viewTags.Count;
        }
        #endregion
        #region CommandSelectNone
        private RelayCommand _cmdSelectNone;

        public ICommand CommandSelectNone => _cmdSelectNone ?? (_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone));

        private void ActionSelectNone(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
                return;
            _viewTags.SelectAllItems(false);
        }

        private bool CanSelectNone(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
                return false;

            return _viewTags.SelectedCount > 0;
        }
        #endregion
        #region CommandAddTag
        private RelayCommand _cmdAddTag;

        public ICommand CommandAddTag => _cmdAddTag ?? (_cmdAddTag = new RelayCommand(ActionAddTag, CanAddTag));

        /// <summary>
        /// AddNextName derives a unique name from "New Tag". Setting IsEditing on the new row fires
        /// BeginEdit, which clones it for editing. If that edit is cancelled, EndEdit removes the
        /// tag because it is still new.
        /// </summary>
        private void ActionAddTag(object objParams)
        {
            // Already editing.
            if (IsEditing)
                return;

            // Add a new tag with unique name.
            Tag tag = TagCollectionHelper.AddNextName(_viewTags, "New Tag");
            ItemEditSync<Guid, Tag> bindTags = _viewTags.FindEntry(tag);

            // Edit the new tag now we have it.
            if (bindTags != null)
                bindTags.IsEditing = true;
        }

        private bool CanAddTag(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return true;
        }
        #endregion
        #region CommandTagEdit
        private RelayCommand _cmdTagEdit;

        public ICommand CommandTagEdit => _cmdTagEdit ?? (_cmdTagEdit = new RelayCommand(ActionTagEdit, CanTagEdit));

        /// <summary>
        /// Only a single context tag can be edited. When none resolves, nothing happens.
        /// </summary>
        private void ActionTagEdit(object objParams)
        {
            ItemEditSync<Guid, Tag> bindTagSync = ResolveContextTag(objParams);
            if (bindTagSync != null)
                bindTagSync.IsEditing = true;
        }

        private bool CanTagEdit(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return HaveContextTag(objParams);
        }
        #endregion
        #region CommandTagDelete
        private RelayCommand _cmdDeleteTags;

        public ICommand CommandDeleteTag => _cmdDeleteTags ?? (_cmdDeleteTags = new RelayCommand(ActionDeleteTags, CanDeleteTags));

        /// <summary>
        /// The confirmation lists the Tag models themselves. Proceed is read right after SendOne
        /// returns, so the confirmation handler must set it during that call. Deletion then goes
        /// through TagSource.
        /// </summary>
        private void ActionDeleteTags(object objParams)
        {
            var bindTagsSync = ResolveContextTags(objParams);

            MsgActionConfirmMultiple confirmMulti = new MsgActionConfirmMultiple() { Name = "Confirm Delete", Message = "Are you sure you want to delete the selected tag(s)?", Items = bindTagsSync.Select(t => t.Model).ToList() };
            ZoneApplication.Current.Mediator.SendOne(this, confirmMulti);
            if (confirmMulti.Proceed)
                _tagSource.DeleteTags(bindTagsSync.Select(t => t.Model));
        }

        /// <summary>
        /// Disabled while editing, and needs at least one context tag, either from the selection or
        /// from the clicked row.
        /// </summary>
        private bool CanDeleteTags(object objParams)
        {
            if (!DocumentCapabilities.CanView(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return HaveContextTags(objParams);
        }
        #endregion

        #region CommandCopyLocationToConstruct
        private RelayCommand _cmdCopyLocationToConstruct;

        public ICommand CommandCopyLocationToConstruct => _cmdCopyLocationToConstruct ?? (_cmdCopyLocationToConstruct = new RelayCommand(ActionCopyLocationToConstruct, CanCopyLocationToConstruct));

        /// <summary>
        /// Joins every context tag into a single path and pushes it to construct. False is passed
        /// here, where the move command passes true.
        /// </summary>
        private void ActionCopyLocationToConstruct(object objParams)
        {
            var bindTagsSync = ResolveContextTags(objParams);

            // Construct a pathway to the tags.
            string location = TagCollectionHelper.MakeTagPath(bindTagsSync.Select(item => item.Model));

            // Push the links to construct.
            LinkerDocument.AsyncUpdate.StartConstructLocationPush(location, false, null);
        }

        private bool CanCopyLocationToConstruct(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;

            if (IsEditing)
                // Cannot reference tags whilst in edit mode.
                return false;

            return HaveContextTags(objParams);
        }
        #endregion

        #region CommandMoveLocationToConstruct
        private RelayCommand _cmdMoveLocationToConstruct;

        public ICommand CommandMoveLocationToConstruct => _cmdMoveLocationToConstruct ?? (_cmdMoveLocationToConstruct = new RelayCommand(ActionMoveLocationToConstruct, CanMoveLocationToConstruct));

        /// <summary>
        /// Unlike delete, the confirmation lists tag names as strings. The path is built and pushed
        /// with true only after the user proceeds.
        /// </summary>
        private void ActionMoveLocationToConstruct(object objParams)
        {
            var bindTagsSync = ResolveContextTags(objParams);

            MsgActionConfirmMultiple confirmMulti = new MsgActionConfirmMultiple() { Name = "Confirm Move", Message = "Are you sure you want to move the selected tag(s) to the L.Z.? Note that the links will be transferred and the tag(s) deleted!", Items = bindTagsSync.Select(item => item.Model.Name).ToList() };
            ZoneApplication.Current.Mediator.SendOne(this, confirmMulti);
            if (confirmMulti.Proceed)
            {
                // Construct a pathway to the tags.
                string location = TagCollectionHelper.MakeTagPath(bindTagsSync.Select(item => item.Model));

                // Push the links to construct.
                LinkerDocument.AsyncUpdate.StartConstructLocationPush(location, true, null);
            }
        }

        private bool CanMoveLocationToConstruct(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;

            if (IsEditing)
                // Cannot reference tags whilst in edit mode.
                return false;

            return HaveContextTags(objParams);
        }
        #endregion

        #region CommandTagsMerge
        private RelayCommand _cmdTagsMerge;

        public ICommand CommandTagsMerge => _cmdTagsMerge ?? (_cmdTagsMerge = new RelayCommand(ActionTagsMerge, CanTagsMerge));

        /// <summary>
        /// Ignores the command parameter and always merges the current selection, passing
        /// string.Empty as the second argument. CanTagsMerge makes sure at least two tags are
        /// selected.
        /// </summary>
        private void ActionTagsMerge(object objParams)
        {
            var bindTagge = _viewTags.GetSelectedItems().ToList();

            MsgActionConfirmMultiple confirmMulti = new MsgActionConfirmMultiple() { Name = "Confirm Merge", Message = "Are you sure you want to merge the selected tag(s)?", Items = bindTagge.ToList() };
            ZoneApplication.Current.Mediator.SendOne(this, confirmMulti);
            if (confirmMulti.Proceed)
            {
                // Merge the selected tags.
                LinkerDocument.AsyncUpdate.StartTagMerge(bindTagge, string.Empty, null);
            }
        }

        private bool CanTagsMerge(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return _viewTags.SelectedCount > 1;
        }
        #endregion
        #region CommandTagsRemoveEmpty

        private RelayCommand _cmdTagsRemoveEmpty;

        public ICommand CommandTagsRemoveEmpty => _cmdTagsRemoveEmpty ?? (_cmdTagsRemoveEmpty = new RelayCommand(ActionTagsRemoveEmpty, CanTagsRemoveEmpty));

        /// <summary>
        /// Acts on the whole document rather than on a selection, so its CanExecute checks only
        /// update rights and edit state.
        /// </summary>
        private void ActionTagsRemoveEmpty(object objParams)
        {
            MsgActionConfirmSingle msgConfirm = new MsgActionConfirmSingle() { Name = "Confirm Remove Empty", Message = "Are you sure you want to remove all tags with no links?" };
            ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);
            if (msgConfirm.Proceed)
                LinkerDocument.AsyncUpdate.StartTagRemoveEmpty(null);
        }

        private bool CanTagsRemoveEmpty(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return true;
        }
        #endregion
        #region CommandTagsRemoveDuplicate

        private RelayCommand _cmdTagsRemoveDuplicate;

        public ICommand CommandTagsRemoveDuplicate => _cmdTagsRemoveDuplicate ?? (_cmdTagsRemoveDuplicate = new RelayCommand(ActionTagsRemoveDuplicate, CanTagsRemoveDuplicate));

        /// <summary>
        /// Document-wide like remove-empty; a confirmation is required before the asynchronous
        /// update starts.
        /// </summary>
        private void ActionTagsRemoveDuplicate(object objParams)
        {
            MsgActionConfirmSingle msgConfirm = new MsgActionConfirmSingle() { Name = "Confirm Remove Duplicate", Message = "Are you sure you want to merge all tags with duplicate names?" };
            ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);
            if (msgConfirm.Proceed)
                LinkerDocument.AsyncUpdate.StartTagRemoveDuplicate(null);
        }

        private bool CanTagsRemoveDuplicate(object objParams)
        {
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
                return false;
            if (IsEditing)
                return false;
            return true;
        }
        #endregion

        #region CommandTagSave
        private RelayCommand _cmdTagSave;

        public ICommand CommandTagSave => _cmdTagSave ?? (_cmdTagSave = new RelayCommand(ActionTagSave, CanTagSave));

        /// <summary>
        /// Saving closes the edit without cancellation, so EndEdit copies the clone back.
        /// CanTagSave applies the duplicate-name check first.
        /// </summary>
        private void ActionTagSave(object obj)
        {
            CloseEdit(true);
        }

        private bool CanTagSave(object obj)
        {
            return CanSaveEdit();
        }
        #endregion
        #region CommandTagSaveCancel
        private RelayCommand _cmdTagSaveCancel;

        /// <summary>
        /// Created without a CanExecute, so cancelling is offered even when no edit is open.
        /// CloseEdit then has nothing to end.
        /// </summary>
        public ICommand CommandTagSaveCancel => _cmdTagSaveCancel ?? (_cmdTagSaveCancel = new RelayCommand(ActionTagSaveCancel));

        private void ActionTagSaveCancel(object obj)
        {
            CloseEdit(false);
        }
        #endregion
        #region CommandLinkOpen
        private RelayCommand _cmdLinkOpen;

        public ICommand CommandLinkOpen => _cmdLinkOpen ?? (_cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen));

        /// <summary>
        /// The parameter-only form passes a null browser, so the fetch receives a null browser
        /// identity.
        /// </summary>
        private void ActionLinkOpen(object objParams)
        {
            ActionLinkOpen(null, objParams);
        }

        private bool CanLinkOpen(object objParams)
        {
            return CanLinkOpen(null, objParams);
        }

        /// <summary>
        /// Opens every resolved context tag as one selection. The number of links opened is capped
        /// by the "Browser/MaxOpen" user setting, which defaults to 10. The result arrives through
        /// AsyncFetchBrowseLinksComplete.
        /// </summary>
        private void ActionLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            // Build a selection of tags. Since even a single tag navigates to tag's group, OPEN to open them all.
            SourceSelection selection = new SourceSelection(ResolveContextTags(objParams).Select(item => item.Model));
            int nMaxOpen = base.AppFacilities.UserSettings.GetValue<int>("Browser/MaxOpen", 10);
            LinkerDocument.AsyncRead.StartFetchBrowseLinks(selection, nMaxOpen, browserEntry?.Identity, AsyncFetchBrowseLinksComplete);
        }

        /// <summary>
        /// The completion may run off the UI thread. BeginInvoke queues the handling on the
        /// application dispatcher and returns at once.
        /// </summary>
        private void AsyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            // Get onto the UI thread.
            Action<ITracker<FetchBrowseLinksResult>> syncFetchBrowseLinksComplete = SyncFetchBrowseLinksComplete;
            Application.Current.Dispatcher.BeginInvoke(syncFetchBrowseLinksComplete, trackerResult);
        }

        /// <summary>
        /// Any exception, including one thrown while reading Result, is swallowed, so a failed
        /// fetch opens nothing. An empty link list sends no message. Otherwise the URLs and the
        /// browser ID bubble up through the zone.
        /// </summary>
        private void SyncFetchBrowseLinksComplete(ITracker<FetchBrowseLinksResult> trackerResult)
        {
            try
            {
                FetchBrowseLinksResult result = trackerResult.Result;
                if (result.Links.Count > 0)
                {
                    Zone.SendOneBubble(this, new MsgOpenBrowserLinks(result.Links.Select(lv => lv.URL).ToArray(), result.BrowserID));
                }
            }
            catch { }
        }

        /// <summary>
        /// The browser entry plays no part; only the tag context decides.
        /// </summary>
        private bool CanLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            return HaveContextTag(objParams);
        }
        #endregion
        #endregion
        #region IRefreshable
        DisplayElements IRefreshable.Elements => DisplayElements.TagsDefinitions;

        /// <summary>
        /// Interval value reported to the refresh scheduler, which together with TagsDefinitions
        /// declares what this panel refreshes.
        /// </summary>
        int IRefreshable.Frequency => 750;

        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // The Locked flag is tested by mask, so a value such as TagsDefinitions | Locked gives
            // true and is passed on to TagSource.
            bool bDisplayLocked = (displayElements & DisplayElements.Locked) == DisplayElements.Locked;
            _tagSource.StartRefresh(bDisplayLocked);
        }
        #endregion
        #region Events

        /// <summary>
        /// Removals and resets can leave nothing selected, so selection is restored then. Additions
        /// and moves cannot clear it and are ignored.
        /// </summary>
        private void Tags_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    Selection_Check();
                    break;

                case NotifyCollectionChangedAction.Reset:
                    Selection_Check();
                    break;

                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// When the selection settles on one tag, any open edit is cancelled, not saved. The parent
        /// is notified on every change.
        /// </summary>
        private void _viewTags_SelectionChanged(BoundItemCollectionSync<Guid, Tag, ItemEditSync<Guid, Tag>> sender, BoundSelectChangeSyncEventArgs<Guid, Tag> args)
        {
            // We cancel the edit when the selection settles on a single tag, to stop an edit in limbo.
            if (_viewTags.SelectedCount == 1)
                // Cancel the edit for safetey.
                CloseEdit(false);

            // Update the source link view to refresh it's commands.
            _linkSourceViewModel.SendSelectorChangedMessage();
        }

        private void _viewTags_BeginEdit(BoundItemCollectionSync<Guid, Tag, ItemEditSync<Guid, Tag>> sender, BoundSelectEditSyncEventArgs<Guid, Tag> args)
        {
            // Cloning keeps typing from changing the bound tag until the edit is saved. Raising
            // CanAdd disables adding during the edit.
            TagEditing = (Tag)args.Item.Model.Clone();

            RaisePropertyChanged(nameof(CanAdd));
        }

        /// <summary>
        /// The row is found by the clone's ID. On cancel, a still-new tag is dropped. On save, the
        /// changes are copied in, and the row is removed and re-added to re-sort it. New tags go
        /// through AddTag, existing ones through UpdateTag.
        /// </summary>
        private void _viewTags_EndEdit(BoundItemCollectionSync<Guid, Tag, ItemEditSync<Guid, Tag>> sender, BoundSelectEditSyncEventArgs<Guid, Tag> args)
        {
            if (_tagEditing != null)
            {
                Tag bindEditTag = _viewTags.Find(_tagEditing.ID);
                if (bindEditTag != null)
                {
                    if (args.Cancelled)
                    {
                        // Remove newly added but unsaved, since they were never valid.
                        if (bindEditTag.IsNew())
                            _viewTags.Remove(bindEditTag);
                    }
                    else
                    {
                        // A new tag needs only tag definitions refreshed. Renaming an existing tag
                        // also adds SourceSelection and ViewOutput, giving TagsDefinitions |
                        // SourceSelection | ViewOutput.
                        DisplayElements updateElements = DisplayElements.TagsDefinitions;

                        // Update with the new changes.
                        bindEditTag.UpdateFrom(_tagEditing);

                        // Easiest way to sort changes into collection is to remove and re add the tag. Best not to index this collection too.
                        _viewTags.Remove(bindEditTag);

                        if (bindEditTag.IsNew())
                        {
                            _tagSource.AddTag(bindEditTag);
                        }
                        else
                        {
                            _tagSource.UpdateTag(bindEditTag);
                            updateElements |= DisplayElements.SourceSelection | DisplayElements.ViewOutput;
                        }

                        // Reinsert the edited entry.
                        _viewTags.Add(bindEditTag);

                        // Force Search and Edit panel refresh.
                        Zone.Mediator.SendAll(this, new MsgRefreshView(updateElements));
                    }
                }

                // Relinquish the editor.
                _tagEditing = null;
            }
            // _tagEditing was cleared through the field, so no TagEditing notification is raised;
            // only CanAdd is re-announced.
            RaisePropertyChanged(nameof(CanAdd));
        }

        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            // Clears the cache so the next get rebuilds the list from the currently installed
            // browsers.
            _browsersAvailable = null;
            RaisePropertyChanged(nameof(BrowsersAvailable));
            return true;
        }

        /// <summary>
        /// If the collection is non-empty but nothing is selected, the first tag is selected. For
        /// example, with [A, B] where A was selected, deleting A leaves B at index 0, and B is
        /// selected.
        /// </summary>
        private void Selection_Check()
        {
            // Is there anything at all in the collection?, but possibly nothing selected.
            if (_viewTags.Count > 0 && _viewTags.SelectedCount == 0)
            {
                // Assume editing just happened, ensure the first is selected now.
                _viewTags[0].IsSelected = true;
            }
        }
        #endregion
    }
}
