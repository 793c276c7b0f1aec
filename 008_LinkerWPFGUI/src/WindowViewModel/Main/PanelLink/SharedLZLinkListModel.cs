/*
 * Shows the links of a second LinkerDocument, the resource service's LandingZone, as a sortable
 * and selectable icon list beside the main document. When the main document changes, the panel
 * attaches that second document, hooks its background processor, registers with a RefreshManager
 * and starts a full delta fetch. A 100 ms dispatcher timer pumps the RefreshManager, which calls
 * StartRefresh; that starts an incremental fetch, a tag refresh or a deferred empty-tag cleanup.
 * Fetch results are marshalled to the dispatcher, where stale ones are dropped and the rest clear,
 * reload or patch the collection. Commands act on the clicked or selected icons, and row removals
 * between Delete_Begin and Delete_End are collected and sent as one background delete. Permission
 * checks use the main document, while data operations target the landing-zone document, except
 * Add/Move to Location, which pull into the main document.
 */
using Linker.Engine.Actions.ReadDelta;
using Linker.Engine.Actions.Update.Construct;
using Linker.Engine.Actions.Update.LinksContent;
using Linker.Engine.Actions.Update.Tag;
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using Linker.Engine.Interfaces;
using Linker.Engine.Model;
using Linker.Storage.Contract;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel;
using Linker.WPFGUI.WindowViewModel.EditLink;
using Linker.WPFGUI.WindowViewModel.EditLink.Params;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
{
    /// <summary>
    /// Panel view model for the landing-zone link list, exposed to the shell as an ILinkPanel and
    /// to the refresh machinery as IRefreshableLinks.
    /// </summary>
    public class SharedLZLinkListModel : LinkerDocumentViewModel, ILinkPanel, IRefreshableLinks
    {
        /// <summary>
        /// The document whose links fill the list; only set through LinkerDocumentLZ, whose setter
        /// does all attach and detach work.
        /// </summary>
        private LinkerDocument _linkerDocumentLZ;
        /// <summary>
        /// Located once in the constructor and may be null, which is why the constructor reads
        /// Selection with a null-conditional.
        /// </summary>
        private ISourceSelector _sourceSelector;
        /// <summary>
        /// Selection in the main document, refreshed by Handler_SourceSelectorChanged; used only as
        /// the destination of Add/Move to Location.
        /// </summary>
        private SourceSelection _sourceSelection;
        /// <summary>
        /// Selection inside the landing-zone document, never reassigned here; it scopes fetches and
        /// deletes, and its SelectionPath is the target for pastes, drops and new links.
        /// </summary>
        private SourceSelection _sourceSelectionLZ = new SourceSelection();
        /// <summary>
        /// Supplies the tags of the landing-zone document into _viewTagsInclude; it is given the
        /// document whenever LinkerDocumentLZ changes.
        /// </summary>
        private TagSourceReadonly _tagSource;
        private LinkViewIconCollection _linkViewIconCollection;
        private readonly CheckTagsCollection _viewTagsInclude;
        /// <summary>
        /// Both sort fields start at their enum defaults; the constructor applies them so the
        /// collection has a comparer before any rows arrive.
        /// </summary>
        private LinkViewSort _listSort;
        private ListSortDirection _sortDirection;
        /// <summary>
        /// Cached per-browser open actions, built lazily by BrowsersAvailable and reset by
        /// MsgRefreshBrowsers.
        /// </summary>
        private List<BrowserSourceAction> _browsersAvailable;

        /// <summary>
        /// Holds this panel's registration while a landing-zone document is attached; the timer
        /// pumps it and it calls back into IRefreshable.StartRefresh.
        /// </summary>
        private readonly RefreshManager _refreshManager = new RefreshManager();
        /// <summary>
        /// A DispatcherTimer, so Tick runs on the UI thread and may touch the collection directly.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();

        /// <summary>
        /// Raised after a fetch result changed rows or flagged tag tidying, so listeners can
        /// re-read GetLinkIDs.
        /// </summary>
        public event EventHandler LinksIDsChanged;

        public SharedLZLinkListModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            // Registry lookup in this zone; a missing selector leaves both fields null, and
            // Add/Move to Location then stay disabled.
            _sourceSelector = Zone.Registery.Locate<ISourceSelector>();
            _sourceSelection = _sourceSelector?.Selection;


            // The factory wraps each LinkView model in its LinkViewIcon view model as rows are
            // added.
            _linkViewIconCollection = new LinkViewIconCollection(view => new LinkViewIcon(view));
            // CollectionChanged collects deleted URLs, ItemPropertyChanged spreads rating edits
            // across the selection, and SelectionChanged has an empty handler.
            _linkViewIconCollection.CollectionChanged += _linkViewCollection_CollectionChanged;
            _linkViewIconCollection.ItemPropertyChanged += _linkViewIconCollection_ItemPropertyChanged;
            _linkViewIconCollection.SelectionChanged += _linkViewIconCollection_SelectionChanged;
            _viewTagsInclude = new CheckTagsCollection();

            // The tag source has no document yet; LinkerDocumentLZ assigns one once the main
            // document is set.
            _tagSource = new TagSourceReadonly(_viewTagsInclude);

            // Mediator subscriptions keep the source selection and the browser list current.
            Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
            Zone.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);

            // In the designer no timer runs and no sort is installed.
            if (!InDesignMode())
            {
                AlignModels();

                // Installs a comparer from the current (default) sort fields; later changes go
                // through the SortType and SortDirection setters.
                UpdateSort(_listSort, _sortDirection);

                // Every 100 ms the tick runs any pending tag tidy and pumps the refresh manager,
                // which decides when StartRefresh is due.
                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(100);
                _timerUpdate.IsEnabled = true;
            }
        }

        protected override void DisposeObject()
        {
            // Base disposal runs first, before the handlers below are detached.
            base.DisposeObject();

            if (!InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
            }

            // Detaching the three handlers stops the collection from calling back into a disposed
            // panel.
            if (_linkViewIconCollection != null)
            {
                _linkViewIconCollection.SelectionChanged -= _linkViewIconCollection_SelectionChanged;
                _linkViewIconCollection.ItemPropertyChanged -= _linkViewIconCollection_ItemPropertyChanged;
                _linkViewIconCollection.CollectionChanged -= _linkViewCollection_CollectionChanged;

                // After this the collection field is null; LinkCount, SelectionCount, the Get
                // methods and SyncFetchDeltaLinksComplete test for null, so a fetch result
                // arriving after disposal is ignored.
                _linkViewIconCollection.IconCache = null;
                _linkViewIconCollection = null;

                _linkViewIconCollection = null;
            }
            if (_tagSource != null)
            {
                // The tag source owns its own resources and is disposed here rather than just
                // released.
                _tagSource.Dispose();
                _tagSource = null;
            }

            _sourceSelector = null;
        }

        /// <summary>
        /// The landing-zone document is detached before the base class swaps the main document;
        /// assigning null runs the setter's full detach path.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            if (LinkerDocument != null)
            {
                LinkerDocumentLZ = null;
            }

            base.OnDocumentChanging();
        }

        /// <summary>
        /// Once a main document is set, the panel attaches the service's LandingZone document,
        /// which triggers a full load; with no main document the landing zone stays detached.
        /// </summary>
        protected override void OnDocumentChanged()
        {
            if (LinkerDocument != null)
            {
                var linkerResourceService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();

                LinkerDocumentLZ = linkerResourceService.LandingZone;
            }
            base.OnDocumentChanged();
        }

        /// <summary>
        /// The setter detaches the old document, then stores the new one, hands it to the tag
        /// source and, if non-null, attaches it and starts a full load. That order makes sure no
        /// handler or refresh for the old document outlives the switch.
        /// </summary>
        public LinkerDocument LinkerDocumentLZ
        {
            get { return _linkerDocumentLZ; }
            set
            {
                // Assigning the same document again does nothing, so it does not trigger a second
                // full reload.
                if (!Equals(_linkerDocumentLZ, value))
                {
                    if (_linkerDocumentLZ != null)
                    {
                        // Unregistering first stops the timer from calling StartRefresh against
                        // the old document.
                        _refreshManager.Remove(this);
                        if (_trackerLoad != null)
                        {
                            // Cancelling and nulling the tracker also makes
                            // SyncFetchDeltaLinksComplete discard any late result, because it only
                            // accepts the current _trackerLoad.
                            _trackerLoad.Cancel();
                            _trackerLoad = null;
                        }
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting -= Processor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete -= Processor_TaskComplete;

                        // Icons and rows of the old document are dropped so the list never mixes
                        // links from two documents.
                        _linkViewIconCollection.IconCache = null;
                        _linkViewIconCollection.Clear();
                    }

                    _linkerDocumentLZ = value;

                    // The tag source follows the landing-zone document, null included.
                    _tagSource.LinkerDocument = _linkerDocumentLZ;

                    if (_linkerDocumentLZ != null)
                    {
                        // New icon cache reads icons through this document's async reader.
                        _linkViewIconCollection.IconCache = new LocalIconCache(LinkerDocumentLZ.AsyncRead);
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskStarting += Processor_TaskStarting;
                        _linkerDocumentLZ.AsyncUpdate.Processor.TaskComplete += Processor_TaskComplete;
                        // Registration comes before the full load, so refresh requests raised
                        // during the load are already tracked.
                        _refreshManager.Add(this);
                        // A full load clears the rows and the delta record, then fetches from
                        // scratch.
                        StartFetchDeltaLinks(true);
                    }

                    // The Links reference itself does not change, so bindings are told to re-read
                    // it after the contents were reset.
                    RaisePropertyChanged("Links");
                }
            }
        }

        /// <summary>
        /// Guards almost every command and query: without an attached landing-zone document there
        /// are no rows to act on.
        /// </summary>
        protected bool HaveDocumentLZ
        {
            get
            {
                return _linkerDocumentLZ != null;
            }
        }

        #region View Properties/Commands


        /// <summary>
        /// Display list for the sort-type picker, built from the LinkViewSort enum.
        /// </summary>
        public IEnumerable<ListEntry<LinkViewSort>> SortTypeList
        {
            get { return Enum<LinkViewSort>.GetDisplayList(); }
        }

        /// <summary>
        /// When SetAndNotify reports a change, the comparer is rebuilt from both current sort
        /// fields, so changing the key keeps the chosen direction.
        /// </summary>
        public LinkViewSort SortType
        {
            get { return _listSort; }
            set
            {
                if (SetAndNotify(ref _listSort, value, "SortType"))
                {
                    UpdateSort(_listSort, _sortDirection);
                }
            }
        }

        public IEnumerable<ListEntry<ListSortDirection>> SortDirectionList
        {
            get { return Enum<ListSortDirection>.GetDisplayList(); }
        }

        /// <summary>
        /// Same pattern as SortType; only the invert flag of the rebuilt comparer differs.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return _sortDirection; }
            set
            {
                if (SetAndNotify(ref _sortDirection, value, "SortDirection"))
                {
                    UpdateSort(_listSort, _sortDirection);
                }
            }
        }

        public LinkViewIconCollection Links
        {
            get { return _linkViewIconCollection; }
        }

        public CheckTagsCollection TagsInclude
        {
            get { return _viewTagsInclude; }
        }

        /// <summary>
        /// Built on first read with one BrowserSourceAction per installed browser, each bound to
        /// the browser-aware ActionLinkOpen and CanLinkOpen overloads; the list stays cached until
        /// Handler_MsgRefreshBrowsers clears it.
        /// </summary>
        public List<BrowserSourceAction> BrowsersAvailable
        {
            get
            {
                if (_browsersAvailable == null)
                {
                    var resourceService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _browsersAvailable = resourceService.InstalledBrowsers.Select<BrowserEntry, BrowserSourceAction>(brw => new BrowserSourceAction(brw, ActionLinkOpen, CanLinkOpen)).ToList();
                }
                return _browsersAvailable;
            }
        }

        /// <summary>
        /// A pending fetch takes priority over emptiness: with a fetch running and 0 rows the text
        /// is "Loading...", with no fetch and 0 rows "No Links", and with any rows it is empty.
        /// StartFetchDeltaLinks and SyncFetchDeltaLinksComplete raise change notifications for it.
        /// </summary>
        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                if (_linkViewIconCollection.Count == 0)
                {
                    return "No Links";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True whenever LoadingMessage is non-empty, that is, while fetching or when the list has
        /// no rows.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return true;
                }
                return _linkViewIconCollection.Count == 0;
            }
        }

        /// <summary>
        /// ILinkPanel hooks; this panel keeps no per-page state, so both are empty.
        /// </summary>
        public void OnPageAdded()
        {
        }

        public void OnPageRemoved()
        {
        }

        /// <summary>
        /// Returns 0 after disposal, when the collection field is null.
        /// </summary>
        public int LinkCount
        {
            get
            {
                return _linkViewIconCollection == null ? 0 : _linkViewIconCollection.Count;
            }
        }

        public int SelectionCount
        {
            get
            {
                if (_linkViewIconCollection == null)
                {
                    return 0;
                }
                return _linkViewIconCollection.SelectedCount;
            }
        }

        /// <summary>
        /// Returns a link only when exactly one row is selected; with 0 or 2 or more selected it
        /// returns null.
        /// </summary>
        public LinkView GetFirstSelected()
        {
            if (_linkViewIconCollection == null)
            {
                return null;
            }

            if (_linkViewIconCollection.SelectedCount != 1)
            {
                return null;
            }
            return _linkViewIconCollection.FirstSelectedEntry().Link;
        }

        /// <summary>
        /// Returns null, not an empty sequence, once the panel is disposed; callers must check.
        /// </summary>
        public IEnumerable<LinkView> GetSelectedLinks()
        {
            if (_linkViewIconCollection == null)
            {
                return null;
            }

            return _linkViewIconCollection.GetSelectedItems();
        }

        public IEnumerable<LinkView> GetAllLinks()
        {
            if (_linkViewIconCollection == null)
            {
                return null;
            }

            return _linkViewIconCollection.GetAllItems();
        }

        /// <summary>
        /// Lazy projection over the live collection, so enumerating later sees the rows as they are
        /// then.
        /// </summary>
        IEnumerable<long> IRefreshableLinks.GetLinkIDs()
        {
            return _linkViewIconCollection.Select(link => link.ID);
        }

        /// <summary>
        /// Each ID is looked up by PageID: the first hit that is selected returns Selected at once;
        /// otherwise any hit gives Visible and none gives None. Example: IDs A, B and C where A is
        /// shown but unselected, B absent and C shown and selected returns Selected at C; if C were
        /// unselected the result would be Visible.
        /// </summary>
        public LinkViewState GetLinkViewState(ILinkID[] linkUrls)
        {
            if (_linkViewIconCollection == null)
            {
                return LinkViewState.None;
            }

            int iFound = 0;
            if (linkUrls != null)
            {
                foreach (var linkURL in linkUrls)
                {
                    int index = _linkViewIconCollection.IndexOf(linkURL.PageID);
                    if (index != -1)
                    {
                        if (_linkViewIconCollection[index].IsSelected)
                        {
                            return LinkViewState.Selected;
                        }
                        iFound++;
                    }
                }
            }
            if (iFound > 0)
            {
                return LinkViewState.Visible;
            }

            return LinkViewState.None;
        }


        // Drag & Drop Handling

        public bool DropSupportsMove()
        {
            // Moves are always accepted; the source removes dropped rows afterwards through
            // RemoveDraggedData.
            return true;
        }
        
        /// <summary>
        /// The permission check uses the main document, while the exchange writes into the
        /// landing-zone document at its own selection path.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element = null)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }
            InteractiveExchange.StartExchange(dataObject, LinkerDocumentLZ, _sourceSelectionLZ.SelectionPath);
        }

        /// <summary>
        /// A drop is offered only with update permission, an attached landing-zone document and
        /// exchange data in the data object.
        /// </summary>
        public bool CanDropData(IDataObject dataObject, IDropableElement element = null)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            if (_sourceSelectionLZ == null)
            {
                return false;
            }
            return InteractiveExchange.HasExchangeData(dataObject);
        }

        /// <summary>
        /// Drags the current selection: HaveContextLinks(null) requires at least one selected row,
        /// so ResolveContextLinks(null) then returns a list rather than null.
        /// </summary>
        public IDataObject GetDragData()
        {
            if (!HaveContextLinks(null))
            {
                return null;
            }
            int intTopSelected;
            var linkViewIconList = ResolveContextLinks(null, out intTopSelected);
            var dataObject = InteractiveExchange.ToInternalDataObject(LinkerDocumentLZ, linkViewIconList.Select(l => new LinkURL(l.Model)));
            // The panel stores itself in the data object under a custom format key, so the drop
            // side can recognise where the links came from.
            dataObject.SetData("VALMEMEX.DataSource", this);
            return dataObject;
        }

        /// <summary>
        /// Runs after a move drag: rows whose URL is in the dragged set are removed, and because
        /// removal happens between Delete_Begin and Delete_End the matching links are also deleted
        /// from the landing-zone document in one call.
        /// </summary>
        public void RemoveDraggedData(IDataObject dataObject)
        {
            var exLinkColl = InteractiveExchange.ExtractExchangeData(dataObject);
            if (exLinkColl != null)
            {
                // Hash set gives one lookup per row instead of scanning the dragged list each
                // time.
                var setRemove = new HashSet<LinkURL>(exLinkColl.Select(link => link.LinkUrl));

                Delete_Begin();
                _linkViewIconCollection.RemoveAll(link => setRemove.Contains(link.LinkUrl));
                // Index 0 means that, if no row is left selected, Selection_Check selects the
                // first remaining row.
                Delete_End(default(int));
            }
        }

        // Commands

        private RelayCommand _cmdCut;
        private RelayCommand _cmdCopy;
        private RelayCommand _cmdPaste;
        private RelayCommand _cmdSelectAll;
        private RelayCommand _cmdSelectNone;
        private RelayCommand _cmdAddLink;
        private RelayCommand _cmdEditItem;
        private RelayCommand _cmdDeleteItem;
        private RelayCommand _cmdDeleteContent;
        private RelayCommand _cmdAddToLocation;
        private RelayCommand _cmdMoveToLocation;
        private RelayCommand _cmdLinkEdit;
        private RelayCommand _cmdLinkOpen;

        /// <summary>
        /// Each command is created on first read and then reused, pairing an action with a
        /// CanExecute predicate that receives the same command parameter.
        /// </summary>
        public ICommand CommandCut
        {
            get { return _cmdCut ?? (_cmdCut = new RelayCommand(ActionCut, CanCut)); }
        }
        public ICommand CommandCopy
        {
            get { return _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanCopy)); }
        }
        public ICommand CommandPaste
        {
            get { return _cmdPaste ?? (_cmdPaste = new RelayCommand(ActionPaste, CanPaste)); }
        }
        public ICommand CommandSelectAll
        {
            get { return _cmdSelectAll ?? (_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll)); }
        }
        public ICommand CommandSelectNone
        {
            get { return _cmdSelectNone ?? (_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone)); }
        }
        public ICommand CommandAddLink
        {
            get { return _cmdAddLink ?? (_cmdAddLink = new RelayCommand(ActionAddLink, CanAddLink)); }
        }
        public ICommand CommandEditItem
        {
            get { return _cmdEditItem ?? (_cmdEditItem = new RelayCommand(ActionEditLink, CanEditLink)); }
        }
        public ICommand CommandDeleteItem
        {
            get { return _cmdDeleteItem ?? (_cmdDeleteItem = new RelayCommand(ActionDeleteLinks, CanDeleteLinks)); }
        }
        public ICommand CommandDeleteContent
        {
            get { return _cmdDeleteContent ?? (_cmdDeleteContent = new RelayCommand(ActionDeleteContent, CanDeleteContent)); }
        }
        public ICommand CommandLinkEdit
        {
            // Has no CanExecute predicate, so it is always enabled; ActionLinkEdit does nothing
            // when no single link resolves.
            get { return _cmdLinkEdit ?? (_cmdLinkEdit = new RelayCommand(ActionLinkEdit)); }
        }
        public ICommand CommandLinkOpen
        {
            get { return _cmdLinkOpen ?? (_cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen)); }
        }

        public ICommand CommandAddToLocation
        {
            get { return _cmdAddToLocation ?? (_cmdAddToLocation = new RelayCommand(ActionAddToLocation, CanAddToLocation)); }
        }

        public ICommand CommandMoveToLocation
        {
            get { return _cmdMoveToLocation ?? (_cmdMoveToLocation = new RelayCommand(ActionMoveToLocation, CanMoveToLocation)); }
        }
        #endregion View Properties/Commands


        #region View Actions/Commands


        /// <summary>
        /// The links are copied to the clipboard before the rows are removed; removal between
        /// Delete_Begin and Delete_End turns the collected Remove notifications into one background
        /// delete, and intTopSelected lets Selection_Check reselect near the old position.
        /// </summary>
        private void ActionCut(object objParams)
        {
            int intTopSelected;
            IList<LinkViewIcon> linkViewIcon = ResolveContextLinks(objParams, out intTopSelected);
            InteractiveExchange.ToClipBoard(LinkerDocumentLZ, linkViewIcon.Select(l => new LinkURL(l.Model)));

            Delete_Begin();
            _linkViewIconCollection.RemoveAll(linkViewIcon.Select(l => l.Model));
            Delete_End(intTopSelected);
        }

        private bool CanCut(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Copy only needs a context link, without the update check that Cut has, since nothing
        /// changes in the document.
        /// </summary>
        private void ActionCopy(object objParams)
        {
            int intTopSelected;
            IList<LinkViewIcon> linkViewIcon = ResolveContextLinks(objParams, out intTopSelected);
            InteractiveExchange.ToClipBoard(LinkerDocumentLZ, linkViewIcon.Select(l => new LinkURL(l.Model)));
        }

        private bool CanCopy(object objParams)
        {
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Pastes into the landing-zone document at its selection path, not into the main document.
        /// </summary>
        private void ActionPaste(object objParams)
        {
            InteractiveExchange.FromClipBoard(LinkerDocumentLZ, _sourceSelectionLZ.SelectionPath);
        }

        private bool CanPaste(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            return InteractiveExchange.HasClipboardData();
        }

        /// <summary>
        /// The guards repeat those of CanSelectAll because an action can be executed without its
        /// CanExecute being checked.
        /// </summary>
        private void ActionSelectAll(object objParams)
        {
            if(!DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }

            if (!HaveDocumentLZ)
            {
                return;
            }
            _linkViewIconCollection.SelectAllItems(true);
        }

        private bool CanSelectAll(object objParams)
        {
            if(!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            // Enabled only while at least one row is unselected; with 5 rows all selected it turns
            // off.
            return _linkViewIconCollection.SelectedCount < _linkViewIconCollection.Count;
        }

        private void ActionSelectNone(object objParams)
        {
            if(!DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }

            if (!HaveDocumentLZ)
            {
                return;
            }
            _linkViewIconCollection.SelectAllItems(false);
        }

        private bool CanSelectNone(object objParams)
        {
            if(!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            // Enabled as soon as one row is selected.
            return _linkViewIconCollection.SelectedCount > 0;
        }

        private void ActionAddLink(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            if (!HaveDocumentLZ)
            {
                return;
            }
            ShowEditLink(objParams, true);
        }

        private bool CanAddLink(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The string parameter "N" opens the editor for a new link; any other parameter, including
        /// a LinkViewIcon or null, edits the resolved existing link.
        /// </summary>
        private void ActionEditLink(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }
            if (!HaveDocumentLZ)
            {
                return;
            }
            var bNew = false;
            string strParam = objParams as string;
            if (!string.IsNullOrEmpty(strParam))
            {
                bNew = (strParam == "N");
            }
            ShowEditLink(objParams, bNew);
        }

        private bool CanEditLink(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            var bNew = false;
            string strParam = objParams as string;
            if (!string.IsNullOrEmpty(strParam))
            {
                bNew = (strParam == "N");
            }
            // A string parameter other than "N" is neither null nor a LinkViewIcon, so
            // HaveContextLink returns false for it and the command is disabled.
            return bNew || HaveContextLink(objParams);
        }

        /// <summary>
        /// The confirmation text adds PERMANENTLY when the landing-zone selection reports permanent
        /// delete; rows are removed only after the user agrees.
        /// </summary>
        private void ActionDeleteLinks(object objParams)
        {
            int intTopSelected;
            var linkViewIconList = ResolveContextLinks(objParams, out intTopSelected);

            var confirmation = new MsgActionConfirmMultiple
            {
                Name = "Confirm Delete",
                Message = "Are you sure you want to" + (_sourceSelectionLZ.IsPerminentDelete ? " PERMANENTLY" : string.Empty) + " delete the selected link(s)",
                Items = linkViewIconList.Select(l => l.Model).ToList()
            };

            // Proceed is read straight after SendOne returns, so the confirmation handler must set
            // it during that call.
            ZoneApplication.Current.Mediator.SendOne(this, confirmation);

            if (confirmation.Proceed)
            {
                Delete_Begin();
                _linkViewIconCollection.RemoveAll(linkViewIconList.Select(l => l.Model));
                Delete_End(intTopSelected);
            }
        }

        private bool CanDeleteLinks(object objParams)
        {
            if(!DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Deletes one kind of per-link data from the selected rows only; the parameter picks the
        /// kind via GetParameter with "-" as the fallback. A kind outside the five cases leaves the
        /// message text empty and starts no delete after confirmation.
        /// </summary>
        private void ActionDeleteContent(object objParams)
        {
            IList<LinkViewIcon> linkViewIconList;
            MsgActionConfirmMultiple confirmation;

            string strContent = string.Empty;

            // Uses the selection and ignores a clicked icon, unlike the other commands;
            // CanDeleteContent likewise requires a selection.
            linkViewIconList = _linkViewIconCollection.GetSelected().ToList();

            switch(objParams.GetParameter<string>("-"))
            {
                case "tag":
                    strContent = "tags";
                    break;
                case "note":
                    strContent = "notes";
                    break;
                case "meta":
                    strContent = "page information";
                    break;
                case "content":
                    strContent = "content";
                    break;
                case "log":
                    strContent = "history";
                    break;
            }
            confirmation = new MsgActionConfirmMultiple
            {
                Name = "Confirm Delete",
                Message = "Are you sure you want to delete the " + strContent + " of the selected link(s)?",
                Items = linkViewIconList.Select(l => l.Model.Name).ToList()
            };

            ZoneApplication.Current.Mediator.SendOne(this, confirmation);

            if (confirmation.Proceed)
            {
                // Lazy projection evaluated by the chosen Start call.
                var linkURLs = linkViewIconList.Select(l => new LinkURL(l.Model));

                switch (objParams.GetParameter<string>("-"))
                {
                    case "tag":
                        LinkerDocumentLZ.AsyncUpdate.StartDeleteLinksTags(linkURLs, null);
                        break;
                    case "note":
                        LinkerDocumentLZ.AsyncUpdate.StartDeleteLinksNotes(linkURLs, null);
                        break;
                    case "meta":
                        LinkerDocumentLZ.AsyncUpdate.StartDeleteLinksMeta(linkURLs, null);
                        break;
                    case "content":
                        LinkerDocumentLZ.AsyncUpdate.StartDeleteLinksContent(linkURLs, null);
                        break;
                    case "log":
                        LinkerDocumentLZ.AsyncUpdate.StartDeleteLinksLog(linkURLs, null);
                        break;
                }
            }
        }

        private bool CanDeleteContent(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (!HaveDocumentLZ)
            {
                return false;
            }
            return _linkViewIconCollection.SelectedCount > 0;
        }

        /// <summary>
        /// Pulls the chosen landing-zone links into the main document at the source selector's
        /// path; it differs from ActionMoveToLocation only by passing false where Move passes true.
        /// </summary>
        private void ActionAddToLocation(object objParams)
        {
            int intTopSelected;
            IList<LinkViewIcon> linkViewIconList = ResolveContextLinks(objParams, out intTopSelected);
            LinkerDocument.AsyncUpdate.StartConstructLinksPull(_sourceSelection.SelectionPath, linkViewIconList.Select(l => new LinkURL(l.Model)), false, null);
        }

        private bool CanAddToLocation(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            // No selection in the main document means there is no destination.
            if (_sourceSelection == null)
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        private void ActionMoveToLocation(object objParams)
        {
            int intTopSelected;
            IList<LinkViewIcon> linkViewIconList = ResolveContextLinks(objParams, out intTopSelected);
            LinkerDocument.AsyncUpdate.StartConstructLinksPull(_sourceSelection.SelectionPath, linkViewIconList.Select(l => new LinkURL(l.Model)), true, null);
        }

        private bool CanMoveToLocation(object objParams)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (_sourceSelection == null)
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        #endregion View Actions/Commands

        #region Events

        /// <summary>
        /// The tidy flag is cleared before starting the empty-tag removal, so the next tick does
        /// not start it again; the flag is set by StartRefresh or by fetch results.
        /// </summary>
        private void _timerUpdate_Tick(object sender, EventArgs e)
        {
            if (_bTidyTags)
            {
                _bTidyTags = false;
                LinkerDocumentLZ?.AsyncUpdate.StartTagRemoveEmpty();
            }

            // The pump may call StartRefresh on this panel, which can start a fetch or set the
            // tidy flag for the next tick.
            _refreshManager.Pump();
        }


        /// <summary>
        /// Re-reads the selection from the selector and reports true to the mediator when there is
        /// one.
        /// </summary>
        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
        {
            _sourceSelection = _sourceSelector.Selection;

            if(_sourceSelection != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clearing the cache and raising the property change makes the binding call the getter
        /// again, which rebuilds the list from the currently installed browsers.
        /// </summary>
        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            _browsersAvailable = null;
            RaisePropertyChanged("BrowsersAvailable");
            return true;
        }

        bool ILinkPanel.IsLarge { get { return false; } }

        LinkPanelType ILinkPanel.PanelType { get { return LinkPanelType.Construct; } }

        #endregion Events

        /// <summary>
        /// The refresh kinds this panel asks for; StartRefresh receives them combined as flags.
        /// </summary>
        DisplayElements IRefreshable.Elements { get { return DisplayElements.Links | DisplayElements.Tag | DisplayElements.Housekeeping; } }
        int IRefreshable.Frequency { get { return 250; } }

        /// <summary>
        /// Each flag is handled independently: Tag refreshes the tag source, Links starts an
        /// incremental fetch, and Housekeeping only sets the tidy flag, which the next timer tick
        /// acts on.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            if ((displayElements & DisplayElements.Tag) != 0)
            {
                // Uses equality rather than a non-zero test, so every bit of LinkList must be
                // present for a full tag refresh.
                var bTagChanged = ((displayElements & DisplayElements.LinkList) == DisplayElements.LinkList);
                _tagSource.StartRefresh(bTagChanged);
            }
            if ((displayElements & DisplayElements.Links) != 0)
            {
                StartFetchDeltaLinks(false);
            }
            if ((displayElements & DisplayElements.Housekeeping) != 0)
            {
                _bTidyTags = true;
            }
        }

        /// <summary>
        /// Picks a primary comparison for the sort key and wraps it in LinkViewComparer, which adds
        /// tie-breaks and direction; assigning SortComparer lets the collection reorder with it.
        /// </summary>
        void UpdateSort(LinkViewSort viewSort, ListSortDirection sortDirection)
        {
            Func<LinkView, LinkView, int> comparerModel = null;
            switch (viewSort)
            {
                case LinkViewSort.Name:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.DisplayName, linkView2.DisplayName, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.Rating:
                    // Missing ratings count as 0; comparing 3 with none gives 3 - 0 = 3, a
                    // positive result, so the rated link sorts after the unrated one in ascending
                    // order.
                    comparerModel = (linkView1, linkView2) => linkView1.Rating.GetValueOrDefault() - linkView2.Rating.GetValueOrDefault();
                    break;
                case LinkViewSort.Link:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.URL, linkView2.URL, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.Site:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.SitePath, linkView2.SitePath, StringComparison.CurrentCulture);
                    break;
                case LinkViewSort.DateAdded:
                    comparerModel = (linkView1, linkView2) => DateTimeExtensions.Compare(linkView1.Created, linkView2.Created);
                    break;
                case LinkViewSort.DateLastChecked:
                    comparerModel = (linkView1, linkView2) => linkView1.LastCheck.Compare(linkView2.LastCheck);
                    break;
                case LinkViewSort.DateLastClicked:
                    comparerModel = (linkView1, linkView2) => linkView1.LastClick.Compare(linkView2.LastClick);
                    break;
            }
            _linkViewIconCollection.SortComparer = new LinkViewComparer(comparerModel, sortDirection == ListSortDirection.Descending);
        }

        /// <summary>
        /// Compares by the chosen key, breaks ties by SitePath and then PagePath ordinally, and
        /// negates the final result for descending order, so the tie-breaks flip too. Example:
        /// equal names with sites "a" and "b" give a negative result ascending and a positive one
        /// descending.
        /// </summary>
        private class LinkViewComparer : IComparer<LinkView>
        {
            private readonly Func<LinkView, LinkView, int> _comparerModel;
            private readonly bool _bInvert;
            public LinkViewComparer(Func<LinkView, LinkView, int> comparerModel, bool bInvert)
            {
                _comparerModel = comparerModel;
                _bInvert = bInvert;
            }
            public int Compare(LinkView x, LinkView y)
            {
                int iRes = _comparerModel(x, y);
                if (iRes == 0)
                {
                    iRes = string.CompareOrdinal(x.SitePath, y.SitePath);
                    if (iRes == 0)
                    {
                        iRes = string.CompareOrdinal(x.PagePath, y.PagePath);
                    }
                }

                if (_bInvert)
                {
                    return iRes * -1;
                }
                return iRes;
            }
        }

        /// <summary>
        /// Opens the edit-link view inline on the main window model found in the registry; a new
        /// link gets parameters without a URL, an edit gets the resolved link's URL, and both carry
        /// LinkUpdatedCallback so saved changes trigger a refresh.
        /// </summary>
        private void ShowEditLink(object objParams, bool bNew)
        {
            if(!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            if (!HaveDocumentLZ)
            {
                return;
            }

            EditLinkParams editSource = null;
            WindowMainModel documentViewModel = Zone.Registery.Locate<WindowMainModel>();

            if (bNew)
            {
                editSource = new EditLinkParams(LinkerDocumentLZ, _sourceSelectionLZ.SelectionPath, LinkUpdatedCallback);
            }
            else
            {
                var linkViewIcon = ResolveContextLink(objParams);
                if (linkViewIcon != null)
                {
                    editSource = new EditLinkParams(LinkerDocumentLZ, _sourceSelectionLZ.SelectionPath, linkViewIcon.Link.URL, LinkUpdatedCallback);
                }
            }

            ViewManager.ShowViewInline<WindowEditLinkModel>(documentViewModel, re => { re.EditSource = editSource; });
        }


        /// <summary>
        /// Opens the editor for the clicked or single selected link, using the same parameters and
        /// callback as ShowEditLink.
        /// </summary>
        private void ActionLinkEdit(object objParams)
        {
            var linkViewIcon = ResolveContextLink(objParams);

            if (linkViewIcon != null)
            {
                EditLinkParams editSource = null;
                WindowMainModel documentViewModel = Zone.Registery.Locate<WindowMainModel>();

                editSource = new EditLinkParams(LinkerDocumentLZ, _sourceSelectionLZ.SelectionPath, linkViewIcon.Model.URL, LinkUpdatedCallback);
                ViewManager.ShowViewInline<WindowEditLinkModel>(documentViewModel, re => { re.EditSource = editSource; });
            }
        }

        /// <summary>
        /// Opens every context link; the URLs bubble up in a message and the receiver picks the
        /// browser.
        /// </summary>
        private void ActionLinkOpen(object objParams)
        {
            List<LinkViewIcon> linkViewIconList = ResolveContextLinks(objParams).ToList();
            if (linkViewIconList.Count > 0)
            {
                // The list is materialised first so the count test and the URL projection share
                // one evaluation of the iterator.
                Zone.SendOneBubble(this, new MsgOpenBrowserLinks(linkViewIconList.Select(lv => lv.Model.URL).ToArray()));
            }
        }

        /// <summary>
        /// Enabled only for one resolvable link, even though the action itself can open several.
        /// </summary>
        private bool CanLinkOpen(object objParams)
        {
            return HaveContextLink(objParams);
        }

        /// <summary>
        /// Browser-specific variant bound through BrowsersAvailable; it adds the browser's identity
        /// to the message.
        /// </summary>
        private void ActionLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            List<LinkViewIcon> linkViewIconList = ResolveContextLinks(objParams).ToList();
            if (linkViewIconList.Count > 0)
            {
                Zone.SendOneBubble(this, new MsgOpenBrowserLinks(linkViewIconList.Select(lv => lv.Model.URL).ToArray(), browserEntry.Identity));
            }
        }

        private bool CanLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            return HaveContextLink(objParams);
        }

        /// <summary>
        /// A null parameter means the selection, which must hold exactly one row; any other
        /// parameter must be a LinkViewIcon.
        /// </summary>
        private bool HaveContextLink(object objParams)
        {
            if (!HaveDocumentLZ)
            {
                return false;
            }
            if (objParams == null)
            {
                return _linkViewIconCollection.SelectedCount == 1;
            }
            var linkViewIconParam = objParams as LinkViewIcon;
            return linkViewIconParam != null;
        }

        /// <summary>
        /// Mirrors HaveContextLink: a null parameter resolves to the single selected row, otherwise
        /// the parameter itself if it is a LinkViewIcon.
        /// </summary>
        private LinkViewIcon ResolveContextLink(object objParams)
        {
            if (!HaveDocumentLZ)
            {
                return null;
            }
            if (objParams == null)
            {
                if (_linkViewIconCollection.SelectedCount == 1)
                {
                    return _linkViewIconCollection.FirstSelectedEntry();
                }
            }
            else
            {
                return objParams as LinkViewIcon;
            }
            return null;
        }

        /// <summary>
        /// Lazy iterator: a clicked row that is not selected is used alone; a selected row, a null
        /// parameter or any other parameter yields the whole selection.
        /// </summary>
        private IEnumerable<LinkViewIcon> ResolveContextLinks(object objParams)
        {
            if (!HaveDocumentLZ)
            {
                yield break;
            }

            var linkViewIcon = objParams as LinkViewIcon;

            if (linkViewIcon?.IsSelected == false)
            {
                yield return linkViewIcon; // Clicked on unselected item. Use it as the sole item.
            }
            else
            {
                foreach (var linkListViewIcon in _linkViewIconCollection.GetSelected())
                {
                    yield return linkListViewIcon;
                }
            }
        }

        /// <summary>
        /// Like HaveContextLink, but a null parameter only needs at least one selected row.
        /// </summary>
        private bool HaveContextLinks(object objParams)
        {
            if (!HaveDocumentLZ)
            {
                return false;
            }
            if (objParams == null)
            {
                return _linkViewIconCollection.SelectedCount > 0;
            }
            var linkViewIconParam = objParams as LinkViewIcon;
            return linkViewIconParam != null;
        }

        /// <summary>
        /// Materialised variant that also reports the first selected index. A null parameter or a
        /// selected icon gives the selection and its top index; an unselected icon gives that icon
        /// alone with index -1, which Selection_Check clamps to 0; any other parameter gives null.
        /// </summary>
        private IList<LinkViewIcon> ResolveContextLinks(object objParams, out int intTopSelected)
        {
            intTopSelected = -1;
            if (!HaveDocumentLZ)
            {
                return null;
            }
            if (objParams == null)
            {
                intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                return _linkViewIconCollection.GetSelected().ToList();
            }
            var linkViewIconParam = objParams as LinkViewIcon;
            if (linkViewIconParam != null)
            {
                if (linkViewIconParam.IsSelected)
                {
                    intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                    return _linkViewIconCollection.GetSelected().ToList();
                }
                return new List<LinkViewIcon> { linkViewIconParam };
            }
            return null;
        }

        #region Collection Change Handlers


        /// <summary>
        /// Between Delete_Begin and Delete_End each removed row's URL is recorded from OldItems[0];
        /// outside that window, such as removals from a fetch result, nothing is recorded, so rows
        /// that are already gone from storage are not deleted again.
        /// </summary>
        private void _linkViewCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                if (_listDelete != null)
                {
                    var model = args.OldItems[0] as LinkViewIcon;
                    _listDelete.Add(new LinkURL(model.Model));
                }
            }
        }

        /// <summary>
        /// When a row's RatingView changes, the same rating is written to the whole context (the
        /// selection if that row is selected) and saved in the background. The flag stops the
        /// writes to the other rows from re-entering this handler and starting further updates.
        /// </summary>
        private void _linkViewIconCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<LinkView, LinkViewIcon> args)
        {
            if (_bInRatingUpdate)
            {
                return;
            }

            if (args.PropertyName != "RatingView")
            {
                return;
            }

            var ratingView = args.ViewModel.Model.RatingView;

            _bInRatingUpdate = true;

            int intTopSelected;
            IList<LinkViewIcon> linkViewIcons = ResolveContextLinks(args.ViewModel, out intTopSelected);
            LinkerDocumentLZ.AsyncUpdate.StartUpdateLinkRating(linkViewIcons.Select(l => new LinkURL(l.Model)), true, ratingView);

            foreach (var linkViewIcon in linkViewIcons)
            {
                linkViewIcon.Model.RatingView = ratingView;
            }

            _bInRatingUpdate = false;
        }

        private void _linkViewIconCollection_SelectionChanged(BoundItemCollectionSync<long, LinkView, LinkViewIcon> sender, BoundSelectChangeSyncEventArgs<long, LinkView> args)
        {
        }

        #endregion Collection Change Handlers

        #region Other Event Handlers

        /// <summary>
        /// Called by the edit view after it saves; marks the edited links plus tags and
        /// housekeeping for the next pump.
        /// </summary>
        private void LinkUpdatedCallback(ILinkID[] linkIDs)
        {
            _refreshManager.MarkForRefresh(null, DisplayElements.Links | DisplayElements.Tag | DisplayElements.Housekeeping, linkIDs);
        }


        /// <summary>
        /// Forwards to the UI thread, where the handler currently does nothing.
        /// </summary>
        private void Processor_TaskStarting(Background sender, TaskEventEventArgs args)
        {
            var messageInvoker = new Action<TaskEventEventArgs>(Processor_TaskStartingSync);
            Application.Current.Dispatcher.BeginInvoke(messageInvoker, new object[] { args });
        }

        private void Processor_TaskStartingSync(TaskEventEventArgs args)
        {
        }

        /// <summary>
        /// Only successful tasks count. A result that names specific links marks those links, and a
        /// general refresh result marks its elements broadly; a result of both kinds does both.
        /// </summary>
        private void Processor_TaskComplete(Background sender, TaskEventEventArgs args)
        {
            if (args.Tracker.IsSucessful())
            {
                var resultLink = args.Tracker.Result as IRefreshResultLink;
                if (resultLink != null)
                {
                    var displayElements = TranslateElements(resultLink.Elements);
                    _refreshManager.MarkForRefresh(null, displayElements, resultLink.LinkUrls);
                }

                var result = args.Tracker.Result as IRefreshResult;
                if (result != null)
                {
                    var displayElements = TranslateElements(result.Elements);
                    if(result is TagRemoveEmptyResult)
                    {
                        // Without this, a finished empty-tag cleanup would request Housekeeping,
                        // set the tidy flag and start another cleanup on every tick.
                        displayElements &= ~DisplayElements.Housekeeping;
                    }
                    _refreshManager.MarkForRefresh(null, displayElements, null);
                }
            }
        }

        /// <summary>
        /// Maps document-level element flags onto what this panel shows: Current becomes Tag, Log
        /// becomes Links and TagList becomes Housekeeping. Example: Current | Log becomes Tag |
        /// Links.
        /// </summary>
        private DisplayElements TranslateElements(DisplayElements displayElememnts)
        {
            if ((displayElememnts & DisplayElements.Current) != 0)
            {
                displayElememnts &= ~DisplayElements.Current;
                displayElememnts |= DisplayElements.Tag;
            }
            if ((displayElememnts & DisplayElements.Log) != 0)
            {
                displayElememnts &= ~DisplayElements.Log;
                displayElememnts |= DisplayElements.Links;
            }
            if ((displayElememnts & DisplayElements.TagList) != 0)
            {
                displayElememnts &= ~DisplayElements.TagList;
                displayElememnts |= DisplayElements.Housekeeping;
            }
            return displayElememnts;
        }

        /// <summary>
        /// Ensure all links specified by current are shown in the view, and no other links.
        /// </summary>
        private void StartFetchDeltaLinks(bool bFullLoad)
        {
            if (!HaveDocumentLZ)
                return;

            // A full load always restarts; an incremental request while a fetch is pending does
            // nothing, so quick refreshes do not stack fetches.
            if ((_trackerLoad == null) | bFullLoad)
            {
                if (bFullLoad)
                {
                    // Clearing the rows and the delta record makes the fetch start from no record.
                    _linkViewIconCollection.Clear();
                    _deltaRecord = null;
                }

                if (_trackerLoad != null)
                {
                    // The replaced tracker is cancelled; its result, if it still arrives, no
                    // longer matches _trackerLoad and is ignored.
                    _trackerLoad.Cancel();
                }

                // Completion arrives through AsyncFetchDeltaLinksComplete, which forwards it to
                // the dispatcher.
                _trackerLoad = LinkerDocumentLZ.AsyncRead.StartFetchDeltaLinks(_sourceSelectionLZ, null, _deltaRecord, false, AsyncFetchDeltaLinksComplete);

                RaisePropertyChanged("LoadingMessage");
                RaisePropertyChanged("IsLoading");
            }
        }


        /// <summary>
        /// Results are marshalled onto the UI dispatcher because the collection is bound to the
        /// view.
        /// </summary>
        private void AsyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
        {
            var messageInvoker = new Action<ITracker<FetchDeltaLinksResult>>(SyncFetchDeltaLinksComplete);
            Application.Current.Dispatcher.BeginInvoke(messageInvoker, new object[] { tracker });
        }

        private void SyncFetchDeltaLinksComplete(ITracker<FetchDeltaLinksResult> tracker)
        {
            if (_linkViewIconCollection == null)
            {
                return;
            }
            // Results from cancelled or replaced fetches are dropped.
            if (tracker != _trackerLoad)
            {
                return;
            }
            // Clearing the tracker first makes LoadingMessage and IsLoading reflect the finished
            // state when they are raised below.
            _trackerLoad = null;

            FetchDeltaLinksResult result = tracker.Result;
            bool bCheckEmptyRows = false;

            // Cleared empties the list, and the bool from Clear decides whether to tidy tags.
            // Reload replaces all rows. Partial updates matching rows in place, removes deleted
            // links and rows missing from LinkSync, and any removal requests a tag tidy.
            switch (result.Change)
            {
                case DeltaChange.Cleared:
                    _bTidyTags = _linkViewIconCollection.Clear();
                    break;
                case DeltaChange.Reload:
                    _linkViewIconCollection.Load(result.LinksUpdate);
                    bCheckEmptyRows = _linkViewIconCollection.Count > 0;
                    break;
                case DeltaChange.Partial:
                    bCheckEmptyRows = _linkViewIconCollection.Update(result.LinksUpdate, (s, d) => d.UpdateFrom(s));
                    if (_linkViewIconCollection.Remove(result.LinksDelete) > 0)
                    {
                        _bTidyTags = true;
                    }
                    if (_linkViewIconCollection.RemoveNot(result.LinkSync) > 0)
                    {
                        _bTidyTags = true;
                    }
                    break;
            }
            // The stored record lets the next incremental fetch continue from this result.
            _deltaRecord = result.ChangeMonitor;
            if (bCheckEmptyRows || _bTidyTags)
            {
                // Keeps one row selected after content changes: if nothing is selected, the first
                // row is.
                Selection_Check(0);
                if (LinksIDsChanged != null)
                {
                    LinksIDsChanged(this, EventArgs.Empty);
                }
            }

            if (bCheckEmptyRows)
            {
                // Any loaded or updated rows wake the link-check service of the landing-zone
                // document.
                _linkerDocumentLZ.LinkCheckManager.WakeService();
            }

            RaisePropertyChanged("LoadingMessage");
            RaisePropertyChanged("IsLoading");
        }

        /// <summary>
        /// Selects the row at the clamped index only when rows exist and none is selected; returns
        /// true when it selected one. Example: 3 rows, none selected, index 5 clamps to 2, and
        /// index -1 clamps to 0.
        /// </summary>
        private bool Selection_Check(int intIndex)
        {
            if (_linkViewIconCollection.Count == 0)
            {
                return false;
            }

            if (_linkViewIconCollection.SelectedCount > 0)
            {
                return false;
            }

            intIndex = Math.Max(intIndex, 0);
            intIndex = Math.Min(intIndex, _linkViewIconCollection.Count - 1);

            if (_linkViewIconCollection[intIndex].IsSelected)
            {
                return false;
            }

            _linkViewIconCollection[intIndex].IsSelected = true;
            return true;
        }

        private void Delete_Begin()
        {
            // Opens the window in which collection Remove notifications are recorded for deletion.
            _listDelete = new List<LinkURL>();
        }

        private void Delete_End(int intIndex)
        {
            if (_listDelete != null)
            {
                // All URLs collected since Delete_Begin go to storage in one background delete,
                // scoped by the landing-zone selection; nulling the list closes the window.
                LinkerDocumentLZ.AsyncUpdate.StartDeleteLinks(_sourceSelectionLZ, _listDelete);
                _listDelete = null;
            }
            // Restores a selection near where the removed rows were.
            Selection_Check(intIndex);
        }

        #endregion Other Event Handlers





        #region Links Refresh

        /// <summary>
        /// Non-null only between Delete_Begin and Delete_End.
        /// </summary>
        private List<LinkURL> _listDelete;

        /// <summary>
        /// Tracker of the pending fetch; null when idle, which LoadingMessage and IsLoading read.
        /// </summary>
        private ITracker _trackerLoad;

        /// <summary>
        /// Change marker from the last fetch; null forces a fetch from scratch.
        /// </summary>
        private DeltaRecord _deltaRecord;

        /// <summary>
        /// Pending empty-tag cleanup, consumed by the next timer tick.
        /// </summary>
        private bool _bTidyTags;

        /// <summary>
        /// Re-entrancy guard for rating propagation.
        /// </summary>
        private bool _bInRatingUpdate;

        #endregion Links Refresh
    }
}
