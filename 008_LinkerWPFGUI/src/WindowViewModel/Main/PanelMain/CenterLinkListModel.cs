/*
 * Drives the central list of links in a WPF window. It loads the links for the current source
 * selection and filter through the document's asynchronous reader and keeps them in a selectable
 * icon collection that can be sorted and grouped. It also exposes commands for clipboard,
 * selection, editing, deleting, rating and moving links. Loads are incremental: the last delta
 * record goes back with each fetch, and the completion is moved to the UI thread, where only the
 * latest tracker's result is applied. Mediator messages about the source, the filter, text import
 * and browsers trigger reloads, and a 50 ms timer merges bursts of selection changes into one
 * message. Deletions are bracketed by Delete_Begin and Delete_End, so links removed from the
 * collection are gathered and sent to storage in one call.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.Engine.Helper;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Grouping;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Common;
using WelmeLio.Core.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
    /// <summary>
    /// Serves as the center panel, a link container, a refresh target, a drag source and a drop
    /// target for the same icon collection, so every interface member reads or changes that one
    /// collection.
    /// </summary>
    public class CenterLinkListModel : LinkerDocumentViewModel, ICenterPanel, IRefreshableLinks, IRefreshable, ILinkContainer, IDropable, IDragable
    {

        #region Data - Public
        /// <summary>
        /// Raised only after a completed load actually changed the collection, so listeners can
        /// re-read the IDs through GetLinkIDs.
        /// </summary>
        public event System.EventHandler LinksIDsChanged;

        #endregion


        #region Data - Private

        /// <summary>
        /// Located from the zone registry in the constructor and cleared on dispose; its Selection
        /// and SourceType decide what is loaded and which move commands are enabled.
        /// </summary>
        private ISourceSelector _sourceSelector;
        /// <summary>
        /// Also located from the registry; its ApplyAll flag decides whether RefreshSourceSelection
        /// ignores the selector.
        /// </summary>
        private ISourceLinkFilter _sourceFilterer;
        /// <summary>
        /// The selection the current load is based on; its SelectionPath is the target for paste,
        /// drop, import and move operations.
        /// </summary>
        private SourceSelection _sourceSelection;
        /// <summary>
        /// A snapshot built only while the filter is active; null means the fetch is unfiltered.
        /// </summary>
        private SourceFilter _sourceFilter;
        /// <summary>
        /// Holds one LinkViewIcon per LinkView together with its selection state and sort comparer;
        /// it is set to null on dispose, which the null checks elsewhere rely on.
        /// </summary>
        private LinkViewIconCollection _linkViewIconCollection;

        /// <summary>
        /// Sort key, direction and grouping start at their enum defaults because the constructor
        /// never sets them.
        /// </summary>
        private LinkViewSort _listSort;
        private ListSortDirection _sortDirection;
        private LinkViewGroup _listGroup;
        private bool _expandDescription;

        /// <summary>
        /// The default WPF view of the collection; only grouping is applied here, while sorting
        /// goes through the collection's SortComparer.
        /// </summary>
        private readonly CollectionView _linkCollectionView;

        /// <summary>
        /// Enabled by a selection change and disabled again by its own tick once the change message
        /// has been sent.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate;

        /// <summary>
        /// Built lazily on first read and reset to null when a browser refresh message arrives.
        /// </summary>
        private List<WPFGUI.Model.DataBind.BrowserSourceAction> _browsersAvailable;

        /// <summary>
        /// Each command is created on the first read of its property and then reused.
        /// </summary>
        private RelayCommand _cmdCut;
        private RelayCommand _cmdCopy;
        private RelayCommand _cmdPaste;
        private RelayCommand _cmdSelectAll;
        private RelayCommand _cmdSelectNone;
        private RelayCommand _cmdAddLink;
        private RelayCommand _cmdEditItem;
        private RelayCommand _cmdDeleteItem;
        private RelayCommand _cmdDeleteContent;
        private RelayCommand _cmdMakeSiteLink;
        private RelayCommand _cmdMakeOnlineLink;
        private RelayCommand _cmdAddSiteLink;
        private RelayCommand _cmdAddOnlineLink;
        private RelayCommand _cmdAddToFolder;
        private RelayCommand _cmdMoveToFolder;
        private RelayCommand _cmdAddToConstruct;
        private RelayCommand _cmdMoveToConstruct;
        private RelayCommand _cmdLinkEdit;
        private RelayCommand _cmdLinkOpen;

        /// <summary>
        /// Non-null only between Delete_Begin and Delete_End; while set, removals from the
        /// collection are recorded here and selection events are ignored.
        /// </summary>
        private List<LinkURL> _listDelete;

        /// <summary>
        /// Set by the selection handler and consumed by the timer tick, so several changes lead to
        /// a single message.
        /// </summary>
        private bool _bSelectionChanged;
        /// <summary>
        /// Re-entrancy guard: assigning RatingView to other icons raises ItemPropertyChanged again,
        /// and this flag makes those nested events return at once.
        /// </summary>
        private bool _bInRatingUpdate;

        /// <summary>
        /// The change monitor returned by the last load, handed to the next fetch so only the
        /// differences come back; a full load resets it to null so that everything is fetched.
        /// </summary>
        private DeltaRecord _deltaRecord;
        /// <summary>
        /// Non-null while a fetch is pending; it marks which completion is current and drives the
        /// loading indicators.
        /// </summary>
        private ITracker _trackerLoad;

        #endregion


        #region Constructor, Destructor

        /// <summary>
        /// The collection and its events are wired before the default view is taken, and message
        /// handlers are registered before any data is loaded. In design mode no data is aligned and
        /// the timer is left without a handler.
        /// </summary>
        public CenterLinkListModel(ZoneArea zoneAreaParent)
            : base(zoneAreaParent)
        {
            _expandDescription = true;
            _timerUpdate = new DispatcherTimer();

            _sourceSelector = Zone.Registery.Locate<ISourceSelector>();
            _sourceFilterer = Zone.Registery.Locate<ISourceLinkFilter>();

            // The factory wraps each LinkView model in a LinkViewIcon whenever the collection adds
            // an entry.
            _linkViewIconCollection = new Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView.LinkViewIconCollection(view => { return new LinkViewIcon(view); });

            _linkViewIconCollection.CollectionChanged += _linkViewCollection_CollectionChanged;

            _linkViewIconCollection.ItemPropertyChanged += _linkViewIconCollection_ItemPropertyChanged;
            _linkViewIconCollection.SelectionChanged += _linkViewIconCollection_SelectionChanged;

            // GetDefaultView returns the view WPF uses when binding straight to the collection, so
            // groups added to it show in the bound list.
            _linkCollectionView = (CollectionView)CollectionViewSource.GetDefaultView(_linkViewIconCollection);

            Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
            Zone.Mediator.Register<MsgSourceFilterChanged>(this, Handler_SourceFilterChanged);
            Zone.Mediator.Register<MsgAddLinksText>(this, Handler_AddLinksText);
            Zone.Mediator.Register<MsgRefreshBrowsers>(this, Handler_MsgRefreshBrowsers);

            if (!InDesignMode())
            {
                AlignModels();

                // Applies the initial comparer from the field defaults; any sort value not matched
                // in the switch falls back to name order.
                UpdateSort(_listSort, _sortDirection);

                _timerUpdate.Tick += _timerUpdate_Tick;
                // A 50 ms interval means all selection changes within that window are reported in
                // one message.
                _timerUpdate.Interval = System.TimeSpan.FromMilliseconds(50);
                // The timer stays off until a selection change turns it on.
                _timerUpdate.IsEnabled = false;
            }
        }

        /// <summary>
        /// Detaches every handler so the collection and the timer stop calling back into the
        /// disposed model, and drops the icon cache before releasing the collection.
        /// </summary>
        protected override void DisposeObject()
        {
            base.DisposeObject();

            if (!InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
            }

            if (_linkViewIconCollection != null)
            {
                _linkViewIconCollection.SelectionChanged -= _linkViewIconCollection_SelectionChanged;

                _linkViewIconCollection.ItemPropertyChanged -= _linkViewIconCollection_ItemPropertyChanged;
                _linkViewIconCollection.CollectionChanged -= _linkViewCollection_CollectionChanged;

                _linkViewIconCollection.IconCache = null;
                _linkViewIconCollection = null;

                _linkViewIconCollection = null;
            }

            // UnLink members from parent
            _sourceSelector = null;
            _sourceFilterer = null;
        }

        #endregion


        #region Methods

        protected override void OnDocumentChanging()
        {
            base.OnDocumentChanging();
        }

        /// <summary>
        /// Prepares the panel for a new document: icons are read through the new document's
        /// AsyncRead, or not at all when there is no document. Clearing SourceSelection to null
        /// first means the later RefreshSourceSelection assignment counts as a change when the
        /// selector has a selection. The explicit full fetch afterwards cancels any pending tracker
        /// and starts a clean load.
        /// </summary>
        protected override void OnDocumentChanged()
        {
            _linkViewIconCollection.IconCache = LinkerDocument != null ? new LocalIconCache(LinkerDocument.AsyncRead) : null;

            SourceSelection = null;
            _sourceFilter = null;

            // The list is emptied and Links is re-announced so the view drops the old document's
            // items before new ones arrive.
            _linkViewIconCollection.Clear();
            RaisePropertyChanged(nameof(Links));

            RefreshSourceSelection();
            StartFetchDeltaLinks(true, false);

            base.OnDocumentChanged();
        }

        #endregion


        #region Properties

        public ISourceSelector SourceSelector => _sourceSelector;

        public ISourceLinkFilter SourceFilter => _sourceFilterer;

        /// <summary>
        /// The setter is private; any change starts a full reload, which clears the list and the
        /// delta record.
        /// </summary>
        public SourceSelection SourceSelection
        {
            get { return _sourceSelection; }
            private set
            {
                if (SetAndNotify(ref _sourceSelection, value))
                {
                    // Get data for the new selection
                    StartFetchDeltaLinks(true, false);
                }
            }
        }

        /// <summary>
        /// Display entries for the enum, for binding a picker to the sort key.
        /// </summary>
        public IEnumerable<ListEntry<LinkViewSort>> SortTypeList => Enum<LinkViewSort>.GetDisplayList();
        /// <summary>
        /// A new value replaces the collection's comparer at once; setting the same value does
        /// nothing.
        /// </summary>
        public LinkViewSort SortType
        {
            get { return _listSort; }
            set
            {
                if (SetAndNotify(ref _listSort, value))
                {
                    UpdateSort(_listSort, _sortDirection);
                }
            }
        }

        public IEnumerable<ListEntry<LinkViewGroup>> GroupTypeList => Enum<LinkViewGroup>.GetDisplayList();
        /// <summary>
        /// A new value rebuilds the view's group descriptions.
        /// </summary>
        public LinkViewGroup GroupType
        {
            get { return _listGroup; }
            set
            {
                if (SetAndNotify(ref _listGroup, value))
                {
                    UpdateGroup(_listGroup);
                }
            }
        }

        public IEnumerable<ListEntry<ListSortDirection>> SortDirectionList => Enum<ListSortDirection>.GetDisplayList();
        /// <summary>
        /// A new value rebuilds the comparer with or without inversion.
        /// </summary>
        public ListSortDirection SortDirection
        {
            get { return _sortDirection; }
            set
            {
                if (SetAndNotify(ref _sortDirection, value))
                {
                    UpdateSort(_listSort, _sortDirection);
                }
            }
        }

        /// <summary>
        /// Only stored and announced here; nothing else in this class reads it.
        /// </summary>
        public bool ExpandDescription
        {
            get { return _expandDescription; }
            set
            {
                SetAndNotify(ref _expandDescription, value);
            }
        }

        public CollectionView LinkView => _linkCollectionView;

        public LinkViewIconCollection Links => _linkViewIconCollection;

        /// <summary>
        /// On first read, wraps each installed browser from the resource service in a
        /// BrowserSourceAction. Each action is bound to the browser-specific ActionLinkOpen and
        /// CanLinkOpen overloads. The list is kept until a browser refresh message clears it.
        /// </summary>
        public List<WPFGUI.Model.DataBind.BrowserSourceAction> BrowsersAvailable
        {
            get
            {
                if (_browsersAvailable == null)
                {
                    var resourceService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _browsersAvailable = resourceService.InstalledBrowsers.Select(brw => new WPFGUI.Model.DataBind.BrowserSourceAction(brw, ActionLinkOpen, CanLinkOpen)).ToList();
                }

                return _browsersAvailable;
            }
        }

        /// <summary>
        /// A pending load wins over an empty list. For example, a pending load with 0 links shows
        /// the loading text, a finished load with 0 links shows the empty text, and any non-empty
        /// list shows nothing.
        /// </summary>
        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return @"Loading...";
                }

                if (_linkViewIconCollection.Count == 0)
                {
                    return @"No Links";
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// True while loading and also whenever the list is empty, so it is true exactly when
        /// LoadingMessage is non-empty.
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

        #endregion


        #region Panel Manager

        /// <summary>
        /// Panel hooks with nothing to do for this panel.
        /// </summary>
        public void OnPageAdded()
        {
        }

        public void OnPageRemoved()
        {
        }

        #endregion


        #region Interface - ILinkContainer

        /// <summary>
        /// Returns 0 after disposal instead of failing.
        /// </summary>
        public int LinkCount
        {
            get
            {
                if (_linkViewIconCollection == null)
                {
                    return 0;
                }

                return _linkViewIconCollection.Count;
            }
        }

        /// <summary>
        /// Also returns 0 after disposal.
        /// </summary>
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
        /// Returns a link only when exactly one is selected; with none or with two or more selected
        /// the result is null.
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
        /// Null after disposal rather than an empty sequence, so callers must check.
        /// </summary>
        public IEnumerable<LinkView> GetSelectedLinks()
        {
            if (_linkViewIconCollection == null)
            {
                return null;
            }

            return _linkViewIconCollection.GetSelectedItems();
        }

        /// <summary>
        /// Same null rule as GetSelectedLinks.
        /// </summary>
        public IEnumerable<LinkView> GetAllLinks()
        {
            if (_linkViewIconCollection == null)
            {
                return null;
            }

            return _linkViewIconCollection.GetAllItems();
        }

        /// <summary>
        /// Looks up each ID by its PageID in the collection. The first one found selected returns
        /// Selected at once; otherwise any found returns Visible. For example, A shown but
        /// unselected plus B not shown gives Visible, and adding C shown and selected gives
        /// Selected.
        /// </summary>
        public LinkViewState GetLinkViewState(ILinkID[] linkUrls)
        {
            if (_linkViewIconCollection == null)
            {
                return LinkViewState.None;
            }

            int intVisible = 0;
            if (linkUrls != null)
            {
                foreach (var link in linkUrls)
                {
                    int intIndex = _linkViewIconCollection.IndexOf(link.PageID);
                    if (intIndex != -1)
                    {
                        if (_linkViewIconCollection[intIndex].IsSelected)
                        {
                            return LinkViewState.Selected;
                        }
                        intVisible++;
                    }
                }
            }

            if (intVisible > 0)
            {
                return LinkViewState.Visible;
            }

            return LinkViewState.None;
        }

        #endregion


        #region Interface - IRefreshable

        DisplayElements IRefreshable.Elements => DisplayElements.BrowserLinkList;

        int IRefreshable.Frequency => 250;

        /// <summary>
        /// Asks for a sync of the item set only when the LinkSync bit is present. The incremental
        /// fetch is skipped while another load is pending.
        /// </summary>
        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            bool blnSyncItems = ((displayElements & DisplayElements.LinkSync) == DisplayElements.LinkSync);

            StartFetchDeltaLinks(false, blnSyncItems);
        }

        #endregion


        #region Interface - IRefreshableLinks

        /// <summary>
        /// The projection is lazy, so IDs are read from the collection as it stands when the caller
        /// enumerates.
        /// </summary>
        IEnumerable<long> IRefreshableLinks.GetLinkIDs()
        {
            return _linkViewIconCollection.Select(link => link.ID);
        }

        #endregion


        #region Interface - IDroppable

        public bool DropSupportsMove()
        {
            return true;
        }

        /// <summary>
        /// Imports the dropped data into the current selection's path, but only when the document
        /// allows updates.
        /// </summary>
        public void DropData(IDataObject dataObject, IDropableElement element = null)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            // Import
            InteractiveExchange.StartExchange(dataObject, LinkerDocument, _sourceSelection.SelectionPath);
        }

        /// <summary>
        /// Refuses drops without update rights or without a selection, and otherwise defers to
        /// whether the data holds exchangeable links.
        /// </summary>
        public bool CanDropData(IDataObject dataObject, IDropableElement element = null)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }

            if (_sourceSelection == null)
            {
                return false;
            }

            return InteractiveExchange.HasExchangeData(dataObject);
        }

        #endregion


        #region Interface IDragable

        /// <summary>
        /// Drags the current selection, since a null parameter resolves to the selected links. This
        /// model is also stored in the data object under a custom format, so the object carries a
        /// reference to the panel it came from.
        /// </summary>
        public IDataObject GetDragData()
        {
            if (!HaveContextLinks(null))
            {
                return null;
            }

            var links = ResolveContextLinks(null, out var _);
            var exLinks = links.Select(l => new LinkURL(l.Model));
            var dataExch = Engine.Exchange.InteractiveExchange.ToInternalDataObject(LinkerDocument, exLinks);
            dataExch.SetData("VALMEMEX.DataSource", this);

            return dataExch;
        }

        /// <summary>
        /// After a move-drop, removes from the list every link the data object carries. The delete
        /// bracket means those removals are also deleted in storage, and index 0 is reselected if
        /// nothing remains selected.
        /// </summary>
        public void RemoveDraggedData(IDataObject dataObject)
        {
            LinkExCollection linksEx = InteractiveExchange.ExtractExchangeData(dataObject);
            if (linksEx != null)
            {
                var setRemove = new HashSet<LinkURL>(linksEx.Select(link => link.LinkUrl));

                Delete_Begin();
                _linkViewIconCollection.RemoveAll(link => setRemove.Contains(link.LinkUrl));
                Delete_End(0);
            }
        }

        #endregion


        #region Interface - ILinkContainer

        public ICommand CommandCut => _cmdCut ?? (_cmdCut = new RelayCommand(ActionCut, CanCut));
        public ICommand CommandCopy => _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanCopy));
        public ICommand CommandPaste => _cmdPaste ?? (_cmdPaste = new RelayCommand(ActionPaste, CanPaste));

        public ICommand CommandSelectAll => _cmdSelectAll ?? (_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll));
        public ICommand CommandSelectNone => _cmdSelectNone ?? (_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone));

        public ICommand CommandAddLink => _cmdAddLink ?? (_cmdAddLink = new RelayCommand(ActionAddLink, CanAddLink));
        public ICommand CommandEditItem => _cmdEditItem ?? (_cmdEditItem = new RelayCommand(ActionEditLink, CanEditLink));
        public ICommand CommandDeleteItem => _cmdDeleteItem ?? (_cmdDeleteItem = new RelayCommand(ActionDeleteLinks, CanDeleteLinks));
        public ICommand CommandDeleteContent => _cmdDeleteContent ?? (_cmdDeleteContent = new RelayCommand(ActionDeleteContent, CanDeleteContent));

        /// <summary>
        /// The make and add variants share one action and one enable check and differ only in the
        /// moveLinks flag passed to the update.
        /// </summary>
        public ICommand CommandMakeSiteLink => _cmdMakeSiteLink ?? (_cmdMakeSiteLink = new RelayCommand(obj => { ActionMakeSiteLink(obj, true); }, CanMakeSiteLink));
        public ICommand CommandMakeOnlineLink => _cmdMakeOnlineLink ?? (_cmdMakeOnlineLink = new RelayCommand(obj => { ActionMakeOnlineLink(obj, true); }, CanMakeOnlineLink));
        public ICommand CommandAddSiteLink => _cmdAddSiteLink ?? (_cmdAddSiteLink = new RelayCommand(obj => { ActionMakeSiteLink(obj, false); }, CanMakeSiteLink));
        public ICommand CommandAddOnlineLink => _cmdAddOnlineLink ?? (_cmdAddOnlineLink = new RelayCommand(obj => { ActionMakeOnlineLink(obj, false); }, CanMakeOnlineLink));

        public ICommand CommandLinkEdit => _cmdLinkEdit ?? (_cmdLinkEdit = new RelayCommand(ActionLinkEdit));
        public ICommand CommandLinkOpen => _cmdLinkOpen ?? (_cmdLinkOpen = new RelayCommand(ActionLinkOpen, CanLinkOpen));

        public ICommand CommandAddToFolder => _cmdAddToFolder ?? (_cmdAddToFolder = new RelayCommand(ActionAddToFolder, CanAddToFolder));
        public ICommand CommandMoveToFolder => _cmdMoveToFolder ?? (_cmdMoveToFolder = new RelayCommand(ActionMoveToFolder, CanMoveToFolder));

        public ICommand CommandAddToConstruct => _cmdAddToConstruct ?? (_cmdAddToConstruct = new RelayCommand(ActionAddToConstruct, CanAddToConstruct));
        public ICommand CommandMoveToConstruct => _cmdMoveToConstruct ?? (_cmdMoveToConstruct = new RelayCommand(ActionMoveToConstruct, CanMoveToConstruct));

        #endregion


        #region Internal


        #region Action - Clipboard

        /// <summary>
        /// Puts the links on the clipboard first, then removes them inside the delete bracket so
        /// they are also deleted in storage. The index of the top selected row is used to restore a
        /// selection near where it was.
        /// </summary>
        private void ActionCut(object objParams)
        {
            var links = ResolveContextLinks(objParams, out var intTopSelected);
            var exLinks = links.Select(l => new LinkURL(l.Model));
            InteractiveExchange.ToClipBoard(LinkerDocument, exLinks);

            Delete_Begin();
            _linkViewIconCollection.RemoveAll(links.Select(l => l.Model));
            Delete_End(intTopSelected);
        }

        /// <summary>
        /// Cutting needs update rights, while copying needs only context links.
        /// </summary>
        private bool CanCut(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        private void ActionCopy(object objParams)
        {
            var links = ResolveContextLinks(objParams, out var intTopSelected);
            var exLinks = links.Select(l => new LinkURL(l.Model));
            Engine.Exchange.InteractiveExchange.ToClipBoard(LinkerDocument, exLinks);
        }

        private bool CanCopy(object objParams)
        {
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Pastes into the current selection's path; CanPaste has already ensured that a selection
        /// exists.
        /// </summary>
        private void ActionPaste(object objParams)
        {
            Engine.Exchange.InteractiveExchange.FromClipBoard(LinkerDocument, _sourceSelection.SelectionPath);
        }

        private bool CanPaste(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            if (_sourceSelection == null)
            {
                return false;
            }
            return Engine.Exchange.InteractiveExchange.HasClipboardData();
        }

        #endregion


        #region Action - Selection

        /// <summary>
        /// Selection commands check only view rights, since they change no data.
        /// </summary>
        private void ActionSelectAll(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }
            _linkViewIconCollection.SelectAllItems(true);
        }
        /// <summary>
        /// Enabled only while some links are unselected; for example 3 of 5 selected enables it and
        /// 5 of 5 disables it.
        /// </summary>
        private bool CanSelectAll(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            return (_linkViewIconCollection.SelectedCount < _linkViewIconCollection.Count);
        }

        private void ActionSelectNone(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(LinkerDocument))
            {
                return;
            }
            _linkViewIconCollection.SelectAllItems(false);
        }
        /// <summary>
        /// Enabled only when at least one link is selected.
        /// </summary>
        private bool CanSelectNone(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            return (_linkViewIconCollection.SelectedCount > 0);
        }

        #endregion


        #region Action - Links

        /// <summary>
        /// Always opens the editor in new-link mode when updates are allowed.
        /// </summary>
        private void ActionAddLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }
            ShowEditLink(objParams, true);
        }
        private bool CanAddLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The string parameter "N" opens an empty editor for a new link; any other parameter edits
        /// the context link.
        /// </summary>
        private void ActionEditLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }
            bool bNew = false;

            if (objParams is string)
            {
                var strParams = objParams as string;
                if (!string.IsNullOrEmpty(strParams))
                {
                    bNew = (strParams == "N");
                }
            }

            ShowEditLink(objParams, bNew);
        }
        /// <summary>
        /// Mirrors the action: "N" is enough on its own, otherwise exactly one context link must
        /// resolve.
        /// </summary>
        private bool CanEditLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            var bNew = false;

            if (objParams is string)
            {
                var strParams = objParams as string;
                if (!string.IsNullOrEmpty(strParams))
                {
                    bNew = (strParams == "N");
                }
            }

            return bNew || HaveContextLink(objParams);
        }

        /// <summary>
        /// The confirmation is sent through the mediator, and the handler sets Proceed before
        /// SendOne returns. The word PERMANENTLY is added when the selection deletes permanently.
        /// Confirmed links are removed inside the delete bracket, which passes them to storage.
        /// </summary>
        private void ActionDeleteLinks(object objParams)
        {
            var links = ResolveContextLinks(objParams, out var intTopSelected);
            MsgActionConfirmMultiple msgDlg = new MsgActionConfirmMultiple
            {
                Name = "Confirm Delete",
                Message = "Are you sure you want to" + (_sourceSelection.IsPerminentDelete ? " PERMANENTLY" : string.Empty) + " delete the selected link(s)?",
                Items = links.Select(l => l.Model).ToList()
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgDlg);
            if (msgDlg.Proceed)
            {
                Delete_Begin();
                _linkViewIconCollection.RemoveAll(links.Select(l => l.Model));
                Delete_End(intTopSelected);
            }
        }
        /// <summary>
        /// Gated on view rights plus having context links.
        /// </summary>
        private bool CanDeleteLinks(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Always acts on the selected links and ignores any clicked item. The parameter keyword
        /// chooses which part to delete and the label used in the prompt. An unknown keyword leaves
        /// the label empty, and after confirmation nothing is deleted because the second switch has
        /// no default.
        /// </summary>
        private void ActionDeleteContent(object objParams)
        {
            // Links to delete contents for
            var links = _linkViewIconCollection.GetSelected().ToList();

            var content = string.Empty;
            switch (objParams.GetParameter<string>("-"))
            {
                case "tag": content = "tag(s)"; break;
                case "note": content = "note(s)"; break;
                case "meta": content = "page information"; break;
                case "content": content = "content"; break;
                case "log": content = "history"; break;
                default: break;
            }

            MsgActionConfirmMultiple msgDlg = new MsgActionConfirmMultiple
            {
                Name = "Confirm Delete",
                Message = "Are you sure you want to delete the " + content + " of the selected link(s)?",
                Items = links.Select(l => l.Model.Name).ToList()
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgDlg);
            if (msgDlg.Proceed)
            {
                var arrLinks = links.Select(l => new LinkURL(l.Model));
                switch (objParams.GetParameter<string>("-"))
                {
                    case "tag":
                        LinkerDocument.AsyncUpdate.StartDeleteLinksTags(arrLinks, null);
                        break;
                    case "note":
                        LinkerDocument.AsyncUpdate.StartDeleteLinksNotes(arrLinks, null);
                        break;
                    case "meta":
                        LinkerDocument.AsyncUpdate.StartDeleteLinksMeta(arrLinks, null);
                        break;
                    case "content":
                        LinkerDocument.AsyncUpdate.StartDeleteLinksContent(arrLinks, null);
                        break;
                    case "log":
                        LinkerDocument.AsyncUpdate.StartDeleteLinksLog(arrLinks, null);
                        break;
                }
            }
        }
        /// <summary>
        /// Enabled only with update rights and at least one selected link.
        /// </summary>
        private bool CanDeleteContent(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return _linkViewIconCollection.SelectedCount > 0;
        }

        /// <summary>
        /// With moveLinks true the links are turned into site links; with false they are added as
        /// site links. After confirmation the update runs asynchronously and SiteLinksMoved is
        /// called with its result.
        /// </summary>
        private void ActionMakeSiteLink(object objParams, bool moveLinks)
        {
            var links = ResolveContextLinks(objParams, out int intTopSelected);
            MsgActionConfirmMultiple msgDlg = new MsgActionConfirmMultiple
            {
                Name = "Confirm Update Links",
                Message = moveLinks ? "Are you sure you want to make the selected links site link(s)?" : "Are you sure you add the selected links as site link(s)?",
                Items = links.Select(l => l.Model).ToList()
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgDlg);
            if (msgDlg.Proceed)
            {
                var arrLinks = links.Select(l => new LinkURL(l.Model));

                LinkerDocument.AsyncUpdate.StartMakeDomainLinks(arrLinks, moveLinks, SiteLinksMoved);
            }
        }

        /// <summary>
        /// Queues a page check for every URL in the update result so the new links get their status
        /// checked.
        /// </summary>
        private void SiteLinksMoved(ITracker<Engine.Actions.Update.Links.LinksMakeDomainResult> tracker)
        {
            try
            {
                var result = tracker.Result;
                LinkerDocument.LinkCheckManager.CheckPages(result.Links.Select(link => link.URL),false,true);
            }
            catch
            {
                // Ignore but otherwise could throw on dispatcher and crash app
            }
        }

        private bool CanMakeSiteLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Same flow as ActionMakeSiteLink, but for online links, with OnlineLinksMoved as the
        /// completion.
        /// </summary>
        private void ActionMakeOnlineLink(object objParams, bool moveLinks)
        {
            var links = ResolveContextLinks(objParams, out var intTopSelected);
            var msgDlg = new MsgActionConfirmMultiple
            {
                Name = "Confirm Update Links",
                Message = moveLinks ? "Are you sure you want to make the selected links online link(s)?" : "Are you sure you add the selected links as online link(s)?",
                Items = links.Select(l => l.Model).ToList()
            };
            ZoneApplication.Current.Mediator.SendOne(this, msgDlg);
            if (msgDlg.Proceed)
            {
                var arrLinks = links.Select(l => new LinkURL(l.Model));

                LinkerDocument.AsyncUpdate.StartMakeOnlineLinks(arrLinks, moveLinks, OnlineLinksMoved);
            }
        }

        /// <summary>
        /// Queues a page check for the URLs of the updated online links.
        /// </summary>
        private void OnlineLinksMoved(ITracker< Engine.Actions.Update.Links.LinksMakeOnlineResult> tracker)
        {
            try
            {
                var result = tracker.Result;
                LinkerDocument.LinkCheckManager.CheckPages(result.Links.Select(link => link.URL),false,true);
            }
            catch
            {
                // Ignore but otherwise could throw on dispatcher and crash app
            }
        }

        private bool CanMakeOnlineLink(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Shows the folder picker inline and continues only when it returns true and a folder was
        /// chosen. The links are resolved after the picker closes, and the false flag copies them
        /// rather than moving them. Listeners are told the link source is changing only when the
        /// current source is neither a folder nor tags.
        /// </summary>
        private void ActionAddToFolder(object objParams)
        {
            Linker.WPFGUI.WindowViewModel.FolderSelect.Params.FolderSelectParams editSource = null;
            var mainModel = Zone.Registery.Locate<WindowMainModel>();
            editSource = new Linker.WPFGUI.WindowViewModel.FolderSelect.Params.FolderSelectParams(LinkerDocument, true, true);
            if (ViewManager.ShowViewInline<Linker.WPFGUI.WindowViewModel.FolderSelect.WindowFolderSelectModel>(mainModel, re => re.Parameters = editSource) == true)
            {
                if (editSource.FolderSelected != null)
                {
                    // Notify that link source is changing if source is same as the selected link due to add or move
                    var notifyLinkSourceChanging = SourceSelection.SourceType != ViewType.Folder && SourceSelection.SourceType != ViewType.Tags;

                    var links = ResolveContextLinks(objParams, out _);
                    LinkerDocument.AsyncUpdate.StartMoveLinks(SourceSelection.SelectionPath, editSource.FolderSelected, links.Select(l => new LinkURL(l.Model)), false, notifyLinkSourceChanging, null);
                }
            }
        }
        private bool CanAddToFolder(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Same picker flow as adding, but the true flag moves the links; the source-changing
        /// notice is sent only when the selector is showing a view.
        /// </summary>
        private void ActionMoveToFolder(object objParams)
        {
            Linker.WPFGUI.WindowViewModel.FolderSelect.Params.FolderSelectParams editSource = null;
            var mainModel = Zone.Registery.Locate<WindowMainModel>();
            editSource = new Linker.WPFGUI.WindowViewModel.FolderSelect.Params.FolderSelectParams(LinkerDocument, true, true);
            if (ViewManager.ShowViewInline<Linker.WPFGUI.WindowViewModel.FolderSelect.WindowFolderSelectModel>(mainModel, re => re.Parameters = editSource) == true)
            {
                if (editSource.FolderSelected != null)
                {
                    // Notify that link source is changing if source is same as the selected link
                    var links = ResolveContextLinks(objParams, out _);

                    var notifyLinkSourceChanging = false;

                    switch (SourceSelector.SourceType)
                    {
                        case SourceType.View:
                            notifyLinkSourceChanging = true;
                            break;
                    }

                    LinkerDocument.AsyncUpdate.StartMoveLinks(SourceSelection.SelectionPath, editSource.FolderSelected, links.Select(l => new LinkURL(l.Model)), true, notifyLinkSourceChanging, null);
                }
            }
        }
        /// <summary>
        /// Moving is allowed from folder and construct sources, and from view sources whose open
        /// type is one of the six folder or construct kinds listed. A missing open type counts as
        /// the enum's default value. Any other source disables the command before the context links
        /// are checked.
        /// </summary>
        private bool CanMoveToFolder(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            switch (SourceSelector.SourceType)
            {
                case SourceType.Folder:
                case SourceType.Construct:
                    // OK
                    break;

                case SourceType.View:
                    switch (SourceSelector.Selection.OpenType.GetValueOrDefault())
                    {
                        case Storage.Contract.Interface.Storage.OpenType.Folder:
                        case Storage.Contract.Interface.Storage.OpenType.Construct:
                        case Storage.Contract.Interface.Storage.OpenType.FolderAll:
                        case Storage.Contract.Interface.Storage.OpenType.ConstructAll:
                        case Storage.Contract.Interface.Storage.OpenType.FolderUnread:
                        case Storage.Contract.Interface.Storage.OpenType.ConstructUnread:
                            // OK
                            break;
                        default:
                            return false;
                    }
                    break;

                default:
                    return false;
            }
            return HaveContextLinks(objParams);
        }

        /// <summary>
        /// Pushes the context links into the selected construct, with false for adding and true for
        /// moving.
        /// </summary>
        private void ActionAddToConstruct(object objParams)
        {
            var links = ResolveContextLinks(objParams, out var _);
            LinkerDocument.AsyncUpdate.StartConstructLinksPush(SourceSelection.SelectionPath, links.Select(l => new LinkURL(l.Model)), false, null);
        }
        private bool CanAddToConstruct(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        private void ActionMoveToConstruct(object objParams)
        {
            var links = ResolveContextLinks(objParams, out int intTopSelected);
            LinkerDocument.AsyncUpdate.StartConstructLinksPush(SourceSelection.SelectionPath, links.Select(l => new LinkURL(l.Model)), true, null);
        }
        private bool CanMoveToConstruct(object objParams)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return HaveContextLinks(objParams);
        }

        #endregion


        #region Actions


        /// <summary>
        /// Sends at most one selection message per tick and then stops, so ten selection changes
        /// within 50 ms produce one message.
        /// </summary>
        private void _timerUpdate_Tick(object sender, System.EventArgs e)
        {
            if (_bSelectionChanged)
            {
                _bSelectionChanged = false;
                Selection_SendChanged();
                _timerUpdate.IsEnabled = false;
            }
        }


        /// <summary>
        /// Re-reads the selection; it reports handled only when a selection is now present.
        /// </summary>
        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
        {
            // Get data from the source selection
            RefreshSourceSelection();

            if (SourceSelection != null)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Acts only when the sender is an ISourceLinkFilter. RefreshSourceSelection may already
        /// start a full fetch with the old filter through the setter. The explicit full fetch
        /// afterwards cancels that one and reloads with the new filter snapshot, or with none when
        /// the filter is inactive.
        /// </summary>
        private bool Handler_SourceFilterChanged(object sender, MsgSourceFilterChanged filterChanged)
        {
            if (sender is ISourceLinkFilter)
            {
                var newFilter = sender as ISourceLinkFilter;

                // Get data from the source selection
                RefreshSourceSelection();

                var filterActive = newFilter.FilterActive;
                if (filterActive)
                {
                    _sourceFilter = new SourceFilter(newFilter.Search, newFilter.OnlineState, newFilter.RatingMin, newFilter.RatingMax, newFilter.TagsInclude, newFilter.TagsExclude);
                }
                else
                {
                    _sourceFilter = null;
                }

                StartFetchDeltaLinks(true, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Imports the message's text into the current selection path with the requested
        /// disposition, but only when the document can be updated.
        /// </summary>
        private bool Handler_AddLinksText(object sender, MsgAddLinksText addLinksText)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            LinkerDocument.AsyncUpdate.StartImportText(SourceSelection.SelectionPath, string.Empty, addLinksText.SourceText, addLinksText.Disposition);
            return true;
        }

        /// <summary>
        /// Drops the cached browser list and re-announces the property, so the next read rebuilds
        /// it from the resource service.
        /// </summary>
        private bool Handler_MsgRefreshBrowsers(object sender, MsgRefreshBrowsers refreshBrowsers)
        {
            _browsersAvailable = null;
            RaisePropertyChanged(nameof(BrowsersAvailable));
            return true;
        }

        /// <summary>
        /// Assigns through the property, so a full reload starts only when SetAndNotify reports
        /// that the selection really changed.
        /// </summary>
        private void RefreshSourceSelection()
        {
            // Override selector if filter is applied to all views
            if (SourceFilter != null && SourceFilter.ApplyAll)
            {
                // A selection built from the default open type replaces the selector's choice
                // while the filter applies to all views.
                SourceSelection = new SourceSelection(default(Storage.Contract.Interface.Storage.OpenType));
            }
            else
            {
                SourceSelection = SourceSelector.Selection;
            }
        }


        /// <summary>
        /// Builds a primary comparison for the chosen key and wraps it in LinkViewComparer, which
        /// adds tie-breaks and optional inversion. Assigning SortComparer is how the collection
        /// learns the new order.
        /// </summary>
        private void UpdateSort(LinkViewSort viewSort, ListSortDirection sortDirection)
        {
            // Select sort comparable
            System.Func<LinkView, LinkView, int> comparerModel = null;
            switch (viewSort)
            {
                case LinkViewSort.Name:
                default:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.DisplayName, linkView2.DisplayName, System.StringComparison.CurrentCulture); break;
                case LinkViewSort.Rating:
                    // Missing ratings count as 0: ratings 4 and 2 give 2, and no rating against 3
                    // gives -3.
                    comparerModel = (linkView1, linkView2) => linkView1.Rating.GetValueOrDefault() - linkView2.Rating.GetValueOrDefault(); break;
                case LinkViewSort.Link:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.URL, linkView2.URL, System.StringComparison.CurrentCulture); break;
                case LinkViewSort.Site:
                    comparerModel = (linkView1, linkView2) => string.Compare(linkView1.SiteName, linkView2.SiteName, System.StringComparison.CurrentCulture); break;
                case LinkViewSort.DateAdded:
                    comparerModel = (linkView1, linkView2) => DateTimeExtensions.Compare(linkView1.Created, linkView2.Created); break;
                case LinkViewSort.DateLastChecked:
                    comparerModel = (linkView1, linkView2) => linkView1.LastCheck.Compare(linkView2.LastCheck); break;
                case LinkViewSort.DateLastClicked:
                    comparerModel = (linkView1, linkView2) => linkView1.LastClick.Compare(linkView2.LastClick); break;
            }

            _linkViewIconCollection.SortComparer = new LinkViewComparer(comparerModel, sortDirection == ListSortDirection.Descending);
        }

        /// <summary>
        /// Compares by the chosen key, then by ordinal SitePath, then by ordinal PagePath, so links
        /// with equal keys still get a fixed order. Inversion is applied after the tie-breaks, so
        /// descending order also reverses them.
        /// </summary>
        private class LinkViewComparer : IComparer<LinkView>
        {
            private readonly System.Func<LinkView, LinkView, int> _comparerModel;
            private readonly bool _bInvert;

            public LinkViewComparer(System.Func<LinkView, LinkView, int> comparerModel, bool bInvert)
            {
                _comparerModel = comparerModel;
                _bInvert = bInvert;
            }

            public int Compare(LinkView x, LinkView y)
            {
                var iResult = _comparerModel(x, y);
                if (iResult == 0)
                {
                    iResult = string.CompareOrdinal(x.SitePath, y.SitePath);
                    if (iResult == 0)
                    {
                        iResult = string.CompareOrdinal(x.PagePath, y.PagePath);
                    }
                }

                if (_bInvert)
                {
                    // Negating the result flips the order; for example a result of 1 becomes -1.
                    return iResult * -1;
                }

                return iResult;
            }
        }

        /// <summary>
        /// Clears the old grouping first so there is never more than one group description;
        /// Undefined leaves the list ungrouped.
        /// </summary>
        private void UpdateGroup(LinkViewGroup viewGroup)
        {
            _linkCollectionView.GroupDescriptions.Clear();

            switch (viewGroup)
            {
                case LinkViewGroup.Undefined:
                    break;
                default:
                    _linkCollectionView.GroupDescriptions.Add(new LinkGroupDescription(viewGroup));
                    break;
            }
        }

        /// <summary>
        /// New mode gives the editor only the document, the target path and the callback. Edit mode
        /// adds the URL of the single context link. The editor is shown inline over the main window
        /// model located from the registry.
        /// </summary>
        private void ShowEditLink(object objParams, bool bNew)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return;
            }

            Linker.WPFGUI.WindowViewModel.EditLink.Params.EditLinkParams editSource = null;

            var mainModel = Zone.Registery.Locate<WindowMainModel>();

            if (bNew)
            {
                editSource = new Linker.WPFGUI.WindowViewModel.EditLink.Params.EditLinkParams(LinkerDocument, SourceSelection.SelectionPath, LinkUpdatedCallback);
            }
            else
            {
                var link = ResolveContextLink(objParams);
                if (link != null)
                {
                    editSource = new Linker.WPFGUI.WindowViewModel.EditLink.Params.EditLinkParams(LinkerDocument, SourceSelection.SelectionPath, link.Link.URL, LinkUpdatedCallback);
                }
            }


            ViewManager.ShowViewInline<Linker.WPFGUI.WindowViewModel.EditLink.WindowEditLinkModel>(mainModel, re => re.EditSource = editSource);
        }

        /// <summary>
        /// Opens the editor for the context link's URL; nothing happens when no single link
        /// resolves.
        /// </summary>
        private void ActionLinkEdit(object objParams)
        {
            var link = ResolveContextLink(objParams);
            if (link != null)
            {
                Linker.WPFGUI.WindowViewModel.EditLink.Params.EditLinkParams editSource = null;

                var mainModel = Zone.Registery.Locate<WindowMainModel>();

                editSource = new Linker.WPFGUI.WindowViewModel.EditLink.Params.EditLinkParams(LinkerDocument, SourceSelection.SelectionPath, link.Model.URL, LinkUpdatedCallback);

                ViewManager.ShowViewInline<Linker.WPFGUI.WindowViewModel.EditLink.WindowEditLinkModel>(mainModel, re => re.EditSource = editSource);
            }
        }

        /// <summary>
        /// Bubbles the URLs of the context links up the zone without a browser identity.
        /// </summary>
        private void ActionLinkOpen(object objParams)
        {
            var links = ResolveContextLinks(objParams).ToList();
            if (links.Count > 0)
            {
                Zone.SendOneBubble<MsgOpenBrowserLinks>(this, new MsgOpenBrowserLinks(links.Select(lv => lv.Model.URL).ToArray()));
            }
        }

        private bool CanLinkOpen(object objParams)
        {
            return HaveContextLink(objParams);
        }

        /// <summary>
        /// Same as the default open, but it carries the chosen browser's identity so that browser
        /// is used.
        /// </summary>
        private void ActionLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            var links = ResolveContextLinks(objParams).ToList();
            if (links.Count > 0)
            {
                Zone.SendOneBubble<MsgOpenBrowserLinks>(this, new MsgOpenBrowserLinks(links.Select(lv => lv.Model.URL).ToArray(), browserEntry.Identity));
            }
        }

        private bool CanLinkOpen(BrowserEntry browserEntry, object objParams)
        {
            return HaveContextLink(objParams);
        }

        /// <summary>
        /// With no parameter, exactly one link must be selected; otherwise the parameter itself
        /// must be a LinkViewIcon.
        /// </summary>
        private bool HaveContextLink(object objParams)
        {
            if (!HaveDocument)
            {
                return false;
            }

            if (objParams == null)
            {
                return (_linkViewIconCollection.SelectedCount == 1);
            }

            return objParams is LinkViewIcon;
        }

        /// <summary>
        /// Returns the single selected link or the icon given as the parameter. A non-icon
        /// parameter gives null through the as cast.
        /// </summary>
        private LinkViewIcon ResolveContextLink(object objParams)
        {
            if (!HaveDocument)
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
        /// A lazy iterator. An icon that is not selected is used on its own; a null parameter, a
        /// selected icon or any other object yields the whole selection. For example,
        /// right-clicking an unselected row while two others are selected yields just the clicked
        /// row.
        /// </summary>
        private IEnumerable<LinkViewIcon> ResolveContextLinks(object objParams)
        {
            if (!HaveDocument)
            {
                yield break;
            }

            var contextLink = objParams as LinkViewIcon;
            if (!(contextLink?.IsSelected ?? true))
            {
                yield return contextLink;
            }
            else
            {
                foreach (var selectedLink in _linkViewIconCollection.GetSelected())
                {
                    yield return selectedLink;
                }
            }
        }

        /// <summary>
        /// Any selection is enough when no parameter is given; otherwise the parameter must be an
        /// icon.
        /// </summary>
        private bool HaveContextLinks(object objParams)
        {
            if (!HaveDocument)
            {
                return false;
            }

            if (objParams == null)
            {
                return _linkViewIconCollection.SelectedCount > 0;
            }

            return objParams is LinkViewIcon;
        }

        /// <summary>
        /// Returns a list built at the time of the call. It follows the same rule as the lazy
        /// overload, except that a non-icon parameter returns null. intTopSelected is the first
        /// selected index when the selection is used and -1 for a lone unselected icon;
        /// Selection_Check later clamps -1 to 0.
        /// </summary>
        private List<LinkViewIcon> ResolveContextLinks(object objParams, out int intTopSelected)
        {
            intTopSelected = -1;
            if (!HaveDocument)
            {
                return null;
            }

            if (objParams == null)
            {
                intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                return _linkViewIconCollection.GetSelected().ToList();
            }
            else if (objParams is LinkViewIcon)
            {
                if ((objParams as LinkViewIcon).IsSelected)
                {
                    intTopSelected = _linkViewIconCollection.FirstSelectedIndex();
                    return _linkViewIconCollection.GetSelected().ToList();
                }

                return new List<LinkViewIcon> { objParams as LinkViewIcon };
            }

            return null;
        }

        /// <summary>
        /// While the delete bracket is open, records each removed icon as a LinkURL so Delete_End
        /// can delete it in storage. Only the first old item of each event is read.
        /// </summary>
        private void _linkViewCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                // Save removed items when deleting
                if (_listDelete != null)
                {
                    var item = args.OldItems[0] as LinkViewIcon;
                    _listDelete.Add(new Storage.Contract.Structure.LinkURL(item.Model));
                }
            }
        }

        /// <summary>
        /// When one icon's rating changes, the same rating goes to its context links: all selected
        /// links if that icon is selected, otherwise just that icon. Storage is updated for all of
        /// them, and the guard keeps the per-icon assignments from starting the process again.
        /// </summary>
        private void _linkViewIconCollection_ItemPropertyChanged(object sender, ItemPropertyChangedEventArgs<LinkView, LinkViewIcon> args)
        {
            if (_bInRatingUpdate) return;

            if (args.PropertyName == "RatingView")
            {
                var rating = args.ViewModel.Model.RatingView;
                _bInRatingUpdate = true;

                var links = ResolveContextLinks(args.ViewModel, out var _);
                LinkerDocument.AsyncUpdate.StartUpdateLinkRating(links.Select(l => new LinkURL(l.Model)), true, rating);
                foreach (var link in links)
                {
                    link.Model.RatingView = rating;
                }

                _bInRatingUpdate = false;
            }
        }


        /// <summary>
        /// Ignored during deletions, because Delete_End sends its own selection message; otherwise
        /// the timer is armed to report the change.
        /// </summary>
        private void _linkViewIconCollection_SelectionChanged(BoundItemCollectionSync<long, LinkView, LinkViewIcon> sender, BoundSelectChangeSyncEventArgs<long, LinkView> args)
        {
            if (_listDelete != null)
            {
                return;
            }

            _bSelectionChanged = true;
            _timerUpdate.IsEnabled = true;
        }

        /// <summary>
        /// Called by the link editor with the IDs it changed, and broadcast to every listener
        /// through the mediator.
        /// </summary>
        private void LinkUpdatedCallback(ILinkID[] linkIDs)
        {
            Zone.Mediator.SendAll(this, new MsgLinkUpdated(linkIDs));
        }

        #endregion


        #region Asynchronous Data Load

        /// <summary>
        /// An incremental request is skipped while a load is pending. A full request clears the
        /// list and the delta record, cancels the pending tracker and starts again. For example, a
        /// refresh during a pending load does nothing, while a source change during it replaces it.
        /// </summary>
        private void StartFetchDeltaLinks(bool bFullLoad, bool syncItems)
        {
            if (!HaveDocument)
            {
                return;
            }

            if (_trackerLoad == null || bFullLoad)
            {
                if (bFullLoad)
                {
                    _linkViewIconCollection.Clear();
                    _deltaRecord = null;
                }

                _trackerLoad?.Cancel();

                _trackerLoad = LinkerDocument.AsyncRead.StartFetchDeltaLinks( SourceSelection, _sourceFilter, _deltaRecord, syncItems, AsyncFetchDeltaLinksComplete);
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// The tracker reports on a background thread; BeginInvoke queues the handling on the UI
        /// thread without waiting for it.
        /// </summary>
        private void AsyncFetchDeltaLinksComplete(ITracker<Engine.Actions.ReadDelta.FetchDeltaLinksResult> tracker)
        {
            // Event is called from background thread, so need to dispatch to UI thread
            System.Delegate delegateDispatch = new System.Action<ITracker<Engine.Actions.ReadDelta.FetchDeltaLinksResult>>(SyncFetchDeltaLinksComplete);
            Application.Current.Dispatcher.BeginInvoke(delegateDispatch, tracker);
        }

        /// <summary>
        /// Applies a finished load on the UI thread. Results are dropped after disposal or when a
        /// newer tracker has replaced this one. The change kind decides whether the list is
        /// cleared, fully loaded or patched. The new delta record is kept even when nothing
        /// changed.
        /// </summary>
        private void SyncFetchDeltaLinksComplete(ITracker<Engine.Actions.ReadDelta.FetchDeltaLinksResult> tracker)
        {
            if (_linkViewIconCollection == null)
            {
                return;
            }

            if (tracker != _trackerLoad)
            {
                // Different tracker loaded, dont use these results
                return;
            }
            _trackerLoad = null;

            bool bChanged = false;

            var result = tracker.Result;
            switch (result.Change)
            {
                case DeltaChange.Cleared:
                    bChanged = _linkViewIconCollection.Clear();
                    break;

                case DeltaChange.Reload:
                    _linkViewIconCollection.Load(result.LinksUpdate);
                    bChanged = true;
                    break;

                // A partial result updates existing entries in place, removes deleted ones, and
                // removes any entry missing from the sync set; a change from any step marks the
                // list as changed.
                case DeltaChange.Partial:
                    bChanged |= _linkViewIconCollection.Update(result.LinksUpdate, (s, d) => d.UpdateFrom(s));
                    if (_linkViewIconCollection.Remove(result.LinksDelete) > 0)
                        bChanged = true;
                    if (_linkViewIconCollection.RemoveNot(result.LinkSync) > 0)
                        bChanged = true;
                    break;
            }

            _deltaRecord = result.ChangeMonitor;

            // Only a real change selects the first row when nothing is selected, announces the
            // selection and raises LinksIDsChanged.
            if (bChanged)
            {
                // Select 0 element in some situations prior to sending change message
                Selection_Check(0);
                Selection_SendChanged();

                LinksIDsChanged?.Invoke(this, System.EventArgs.Empty);
            }

            RaisePropertyChanged(nameof(LoadingMessage));
            RaisePropertyChanged(nameof(IsLoading));
        }

        #endregion


        #region Selection

        /// <summary>
        /// Selects a row only when the list is non-empty and nothing is selected. The index is
        /// clamped into range, so 7 with 3 links becomes 2 and -1 becomes 0. Returns whether it
        /// selected anything.
        /// </summary>
        private bool Selection_Check(int intIndex)
        {
            // Ensure selection
            if (_linkViewIconCollection.Count == 0)
            {
                return false;
            }

            if (_linkViewIconCollection.SelectedCount > 0)
            {
                return false;
            }

            // Ensure index is valid
            intIndex = System.Math.Max(intIndex, 0);
            intIndex = System.Math.Min(intIndex, _linkViewIconCollection.Count - 1);

            if (_linkViewIconCollection[intIndex].IsSelected)
            {
                return false;
            }

            _linkViewIconCollection[intIndex].IsSelected = true;

            return true;
        }
        /// <summary>
        /// Broadcasts to all listeners that the selected links changed, without any details.
        /// </summary>
        private void Selection_SendChanged()
        {
            Zone.Mediator.SendAll(this, new MsgSelectedLinksChanged());
        }

        /// <summary>
        /// Opens the delete bracket; from here on, removals from the collection are collected
        /// instead of being lost.
        /// </summary>
        private void Delete_Begin()
        {
            _listDelete = new List<Storage.Contract.Structure.LinkURL>();
        }

        /// <summary>
        /// Sends the collected links to storage for the current selection and closes the bracket.
        /// It then selects the row at the given index if nothing is selected and announces the
        /// selection. For example, deleting rows 4 and 5 of 10 passes 4, so the link that moves up
        /// into row 4 becomes selected.
        /// </summary>
        private void Delete_End(int intIndex)
        {
            if (_listDelete != null)
            {
                LinkerDocument.AsyncUpdate.StartDeleteLinks(SourceSelection, _listDelete);
                _listDelete = null;
            }

            Selection_Check(intIndex);
            Selection_SendChanged();
        }

        #endregion


        #endregion
    }
}
