/*
 * Chooses where the link list draws its links from: folders, tags, views or a search filter, each
 * handled by a child view model registered in the zone. Changing NavigatedLocation updates the
 * page flags and the source type, then calls SendSelectorChangedMessage. That method drops the
 * cached Selection, switches the filter back to apply-current silently, broadcasts
 * MsgSourceSelectorChanged and sets the link-check manager's current folder. MoveTo parses a
 * location path and wraps its navigation in a HoldState, so at most one message is sent after
 * release. LinkSourceViewModelFilter holds the search criteria: text, online state, a 0..5 rating
 * range and include/exclude tags. Each criterion change recomputes HaveFilter and broadcasts
 * MsgSourceFilterChanged; the filter also listens for selector changes to re-read the current
 * Selection.
 */
using Linker.Engine.Constant;
using Linker.Engine.Document;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;
using WelmeLio.Core.Text.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
    public class LinkSourceViewModel : LinkerDocumentViewModel, ISourceSelector
    {
        private readonly LinkSourceViewModelFolders _linkSourceViewModelFolders;
        private readonly LinkSourceViewModelTags _linkSourceViewModelTags;
        private readonly LinkSourceViewModelViews _linkSourceViewModelViews;
        private readonly LinkSourceViewModelFilter _linkSourceViewModelFilter;

        private SourceSelection _sourceSelection;
        private SourcePage _sourcePage;
        private SourceType _sourceType;
        /// <summary>
        /// Gates SendSelectorChangedMessage through EventTest while MoveTo holds it.
        /// </summary>
        private readonly HoldState _holdViewChange = new HoldState();

        public LinkSourceViewModel(ZoneArea zoneAreaParent) : base(zoneAreaParent)
        {
            // Each child is registered in the zone registry so other components can locate it
            // there.
            _linkSourceViewModelFolders = Zone.Registery.Add(new LinkSourceViewModelFolders(this));
            _linkSourceViewModelTags = Zone.Registery.Add(new LinkSourceViewModelTags(this));
            _linkSourceViewModelViews = Zone.Registery.Add(new LinkSourceViewModelViews(this));
            _linkSourceViewModelFilter = Zone.Registery.Add(new LinkSourceViewModelFilter(this));
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        protected override void OnDocumentChanging()
        {
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            base.OnDocumentChanged();
        }

        public ISourceLink LinkSource
        {
            get
            {
                // Returns the child matching the current page, or null when the page is none of
                // the four.
                switch (_sourcePage)
                {
                    case SourcePage.Folders:
                        return _linkSourceViewModelFolders;
                    case SourcePage.Tags:
                        return _linkSourceViewModelTags;
                    case SourcePage.Views:
                        return _linkSourceViewModelViews;
                    case SourcePage.Filter:
                        return _linkSourceViewModelFilter;
                    default:
                        return null;
                }
            }
        }

        public LinkSourceViewModelFolders SourceFolders
        {
            get { return _linkSourceViewModelFolders; }
        }

        public LinkSourceViewModelTags SourceTags
        {
            get { return _linkSourceViewModelTags; }
        }

        public LinkSourceViewModelViews SourceViews
        {
            get { return _linkSourceViewModelViews; }
        }

        public LinkSourceViewModelFilter SourceFilter
        {
            get { return _linkSourceViewModelFilter; }
        }

        public SourcePage NavigatedLocation
        {
            get { return _sourcePage; }
            set
            {
                SourcePage sourcePageOld = _sourcePage;
                // Notifications follow only when the value actually changes; setting the same page
                // again sends no selector message.
                if (SetAndNotify(ref _sourcePage, value, nameof(NavigatedLocation)))
                {
                    // The old page's Showing flag is raised so a binding that was true refreshes
                    // to false.
                    switch (sourcePageOld)
                    {
                        case SourcePage.Folders:
                            RaisePropertyChanged(nameof(ShowingLocationFolders));
                            break;
                        case SourcePage.Tags:
                            RaisePropertyChanged(nameof(ShowingLocationTags));
                            break;
                        case SourcePage.Views:
                            RaisePropertyChanged(nameof(ShowingLocationViews));
                            break;
                        case SourcePage.Filter:
                            RaisePropertyChanged(nameof(ShowingFilter));
                            break;
                    }
                    switch (_sourcePage)
                    {
                        case SourcePage.Folders:
                            _sourceType = SourceType.Folder;
                            RaisePropertyChanged(nameof(ShowingLocationFolders));
                            SendSelectorChangedMessage();
                            break;
                        case SourcePage.Tags:
                            _sourceType = SourceType.Tags;
                            RaisePropertyChanged(nameof(ShowingLocationTags));
                            SendSelectorChangedMessage();
                            break;
                        case SourcePage.Views:
                            _sourceType = SourceType.View;
                            RaisePropertyChanged(nameof(ShowingLocationViews));
                            SendSelectorChangedMessage();
                            break;
                        // The Filter page leaves _sourceType as it was and sends no selector
                        // message, so Selection still describes the last folder, tag or view
                        // source.
                        case SourcePage.Filter:
                            RaisePropertyChanged(nameof(ShowingFilter));
                            break;
                    }
                    // Example: Folders to Tags raises ShowingLocationFolders and
                    // ShowingLocationTags, sets SourceType to Tags, sends the selector message,
                    // then raises LinkSource and NavigatedLocationName.
                    RaisePropertyChanged(nameof(LinkSource));
                    RaisePropertyChanged(nameof(NavigatedLocationName));
                }
            }
        }
        public string NavigatedLocationName
        {
            get
            {
                switch (_sourcePage)
                {
                    case SourcePage.Folders:
                        return "Folders";
                    case SourcePage.Tags:
                        return "Tags";
                    case SourcePage.Views:
                        return "Views";
                    case SourcePage.Filter:
                        return "Search";
                    default:
                        return string.Empty;
                }
            }
        }
        public bool ShowingLocationFolders
        {
            get { return _sourcePage == SourcePage.Folders; }
            // Only true navigates; false is ignored, so radio-button style bindings never clear
            // the page.
            set
            {
                if (value)
                    NavigatedLocation = SourcePage.Folders;
            }
        }

        public bool ShowingLocationTags
        {
            get { return _sourcePage == SourcePage.Tags; }
            set
            {
                if (value)
                    NavigatedLocation = SourcePage.Tags;
            }
        }

        public bool ShowingLocationViews
        {
            get { return _sourcePage == SourcePage.Views; }
            set
            {
                if (value)
                    NavigatedLocation = SourcePage.Views;
            }
        }

        public bool ShowingFilter
        {
            get { return _sourcePage == SourcePage.Filter; }
            set
            {
                if (value)
                    NavigatedLocation = SourcePage.Filter;
            }
        }

        public SourceSelection Selection
        {
            get
            {
                // Built on demand from the current source type and cached;
                // SendSelectorChangedMessage clears the cache so the next read rebuilds it.
                if (_sourceSelection == null)
                    _sourceSelection = CreateSourceSelection();
                return _sourceSelection;
            }
        }

        public SourceType SourceType
        {
            get { return _sourceType; }
        }

        #region ISourceSelector Members

        public void MoveTo(string locationPath)
        {
            // Without a document there is nothing to navigate, so the path is not parsed.
            if (!HaveDocument)
                return;

            LocationParser locationPathReader = new LocationParser(locationPath);
            // The hold is taken before the child MoveTo calls and the page change, so
            // SendSelectorChangedMessage runs through the same EventTest gate while the hold is
            // active.
            _holdViewChange.Hold();
            // Only folder, tag and open-view paths are handled; any other content changes nothing
            // but still reaches the release below.
            switch (locationPathReader.Content)
            {
                case ViewType.Folder:
                    // Only the first folder path in the location is used.
                    _linkSourceViewModelFolders.MoveTo(locationPathReader.FolderPaths.FirstOrDefault());
                    NavigatedLocation = SourcePage.Folders;
                    break;
                case ViewType.Tags:
                    _linkSourceViewModelTags.MoveTo(locationPathReader.Tags);
                    NavigatedLocation = SourcePage.Tags;
                    break;
                case ViewType.Open:
                    _linkSourceViewModelViews.MoveTo(locationPathReader.OpenTypes.FirstOrDefault());
                    NavigatedLocation = SourcePage.Views;
                    break;
            }
            // A message is sent here only when Release returns true. This also covers the case
            // where the page is already the target, because the NavigatedLocation setter then
            // sends nothing, yet the child selection has changed.
            if (_holdViewChange.Release())
                SendSelectorChangedMessage();
        }

        #endregion

        internal void SendSelectorChangedMessage()
        {
            if (!HaveDocument)
                return;
            if (!_holdViewChange.EventTest())
                return;
            // Cleared before broadcasting so receivers that read Selection, such as the filter's
            // handler, get a selection rebuilt from the new state.
            _sourceSelection = null;
            // Resets the filter to apply-current without raising a filter-changed message of its
            // own.
            _linkSourceViewModelFilter.SilentlyApplyCurrent();
            Zone.Mediator.SendAll(this, new MsgSourceSelectorChanged());
            switch (_sourceType)
            {
                case SourceType.Folder:
                    // Only the folder source sets a current folder; it is null when no folder is
                    // selected.
                    LinkerDocument.LinkCheckManager.CurrentFolderID = _linkSourceViewModelFolders.FolderSelected?.ID;
                    break;
                case SourceType.Tags:
                case SourceType.View:
                    LinkerDocument.LinkCheckManager.CurrentFolderID = null;
                    break;
            }
        }

        private SourceSelection CreateSourceSelection()
        {
            switch (SourceType)
            {
                case SourceType.Folder: return new SourceSelection(_linkSourceViewModelFolders.FolderSelected, _linkSourceViewModelFolders.SelectionPath);
                case SourceType.Tags: return new SourceSelection(_linkSourceViewModelTags.TagsSelected);
                // When no view is selected, the favourite view is used, so a view selection is
                // never built from null.
                case SourceType.View: return new SourceSelection(_linkSourceViewModelViews.ViewSelected ?? Storage.Contract.Interface.Storage.OpenType.FavoriteView);
                // Returns null for any source type other than folder, tags or view, including the
                // initial default.
                default: return null;
            }
        }
    }

    public class LinkSourceViewModelFilter : LinkerDocumentViewModel, ISourceLinkFilter, IRefreshable
    {
        /// <summary>
        /// Gates SendFilterChangedMessage and SendFilterChangedMessageEnabled while ResetFilter
        /// holds it.
        /// </summary>
        private readonly HoldState _holdUpdate = new HoldState();
        private readonly LinkSourceViewModel _linkSourceViewModel;

        private ISourceSelector _sourceSelector;
        private SourceSelection _sourceSelection;
        private TagSourceReadonly _tagSource;

        private bool _bFilterEnabled = true;
        private bool _bHaveFilter;
        private bool _applyToAll;
        private string _strSearch = string.Empty;
        private bool _showAdvancedSearch;
        private OnlineState? _onlineState;
        private int _intRatingMin;
        /// <summary>
        /// Rating range defaults to 0..5; UpdateHaveFilter treats exactly this range as no rating
        /// criterion.
        /// </summary>
        private int _intRatingMax = 5;
        private readonly CheckTagsCollection _viewTagsInclude;
        private readonly CheckTagsCollection _viewTagsExclude;
        private RelayCommand _relayCmdReset;

        public LinkSourceViewModelFilter(LinkSourceViewModel linkSourceViewModel) : base(linkSourceViewModel.Zone)
        {
            _linkSourceViewModel = linkSourceViewModel;
            _viewTagsInclude = new CheckTagsCollection();
            _viewTagsExclude = new CheckTagsCollection();
            // Wraps both tag collections; it is given the document in OnDocumentChanged and
            // refreshed through StartRefresh.
            _tagSource = new TagSourceReadonly(_viewTagsInclude, _viewTagsExclude);
            // Keeps SourceSelection in step with the selector after every selector change.
            Zone.Mediator.Register<MsgSourceSelectorChanged>(this, Handler_SourceSelectorChanged);
        }

        protected override void DisposeObject()
        {
            base.DisposeObject();
            // Nulled after disposal, which makes CanReset return false from then on.
            if (_tagSource != null)
            {
                _tagSource.Dispose();
                _tagSource = null;
            }
        }

        protected override void OnDocumentChanging()
        {
            LinkerDocument linkerDocument = LinkerDocument;
            // Unsubscribes only when a document is present, matching OnDocumentChanged, which
            // subscribes only for a non-null document, so handlers are never attached twice.
            if (linkerDocument != null)
            {
                _viewTagsInclude.CheckChanged -= _viewTagsInclude_CheckChanged;
                _viewTagsExclude.CheckChanged -= _viewTagsExclude_CheckChanged;
            }
            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            _tagSource.LinkerDocument = LinkerDocument;
            LinkerDocument linkerDocument = LinkerDocument;
            if (linkerDocument != null)
            {
                _viewTagsInclude.CheckChanged += _viewTagsInclude_CheckChanged;
                _viewTagsExclude.CheckChanged += _viewTagsExclude_CheckChanged;
            }
            RaisePropertyChanged(nameof(TagsInclude));
            RaisePropertyChanged(nameof(TagsExclude));
            base.OnDocumentChanged();
        }

        public bool Enabled
        {
            get { return _bFilterEnabled; }
            set
            {
                // The enabled check in SendFilterChangedMessage is bypassed here, so turning the
                // filter off also notifies, though only when criteria exist.
                if (SetAndNotify(ref _bFilterEnabled, value, nameof(Enabled)))
                {
                    RaisePropertyChanged(nameof(ShowDisabled));
                    RaisePropertyChanged(nameof(FilterActive));
                    SendFilterChangedMessageEnabled();
                }
            }
        }
        public bool ShowDisabled
        {
            get { return !_bFilterEnabled; }
        }
        public bool HaveFilter
        {
            get { return _bHaveFilter; }
            set
            {
                if (SetAndNotify(ref _bHaveFilter, value, nameof(HaveFilter)))
                    RaisePropertyChanged(nameof(FilterActive));
            }
        }
        public bool FilterActive
        {
            get { return _bFilterEnabled && _bHaveFilter; }
        }
        public string Search
        {
            get { return _strSearch; }
            set
            {
                if (SetAndNotify(ref _strSearch, value, nameof(Search)))
                {
                    UpdateHaveFilter();
                    SendFilterChangedMessage();
                }
            }
        }
        public bool ShowAdvancedSearch
        {
            get { return _showAdvancedSearch; }
            set { SetAndNotify(ref _showAdvancedSearch, value, nameof(ShowAdvancedSearch)); }
        }
        /// <summary>
        /// Inverse view of ApplyAll; setting it writes ApplyAll, which raises both notifications.
        /// </summary>
        public bool ApplyCurrent
        {
            get { return !_applyToAll; }
            set { ApplyAll = !value; }
        }
        public bool ApplyAll
        {
            get { return _applyToAll; }
            set
            {
                if (SetAndNotify(ref _applyToAll, value, nameof(ApplyAll)))
                {
                    RaisePropertyChanged(nameof(ApplyCurrent));
                    SendFilterChangedMessage();
                }
            }
        }
        public OnlineState? OnlineState
        {
            get { return _onlineState; }
            set
            {
                if (SetAndNotify(ref _onlineState, value, nameof(OnlineState)))
                {
                    UpdateHaveFilter();
                    SendFilterChangedMessage();
                }
            }
        }
        public IEnumerable<ListEntry<OnlineState>> OnlineStateList
        {
            // Lists the OnlineState values with an extra "All" entry passed to GetDisplayList.
            get { return Enum<OnlineState>.GetDisplayList("All"); }
        }
        public int RatingMin
        {
            get { return _intRatingMin; }
            set
            {
                if (SetAndNotify(ref _intRatingMin, value, nameof(RatingMin)))
                {
                    // When min exceeds max, max is pulled up instead. Its setter then recomputes
                    // HaveFilter and sends the single message. Example: range 0..3 and min set to
                    // 4 gives max 4; 4 < 4 is false, so the max setter notifies once.
                    if (_intRatingMin > _intRatingMax)
                    {
                        RatingMax = _intRatingMin;
                    }
                    else
                    {
                        UpdateHaveFilter();
                        SendFilterChangedMessage();
                    }
                }
            }
        }
        public int RatingMax
        {
            get { return _intRatingMax; }
            set
            {
                if (SetAndNotify(ref _intRatingMax, value, nameof(RatingMax)))
                {
                    // Mirrors RatingMin: lowering max below min pulls min down, and the min setter
                    // does the recompute and notification.
                    if (_intRatingMax < _intRatingMin)
                    {
                        RatingMin = _intRatingMax;
                    }
                    else
                    {
                        UpdateHaveFilter();
                        SendFilterChangedMessage();
                    }
                }
            }
        }
        public CheckTagsCollection TagsInclude
        {
            get { return _viewTagsInclude; }
        }
        public CheckTagsCollection TagsExclude
        {
            get { return _viewTagsExclude; }
        }

        public ISourceSelector SourceSelector
        {
            get
            {
                // Located lazily from the zone registry on first use.
                if (_sourceSelector == null)
                    _sourceSelector = Zone.Registery.Locate<ISourceSelector>();
                return _sourceSelector;
            }
        }

        public SourceSelection SourceSelection
        {
            get { return _sourceSelection; }
            private set { SetAndNotify(ref _sourceSelection, value, nameof(SourceSelection)); }
        }

        public void SilentlyApplyCurrent()
        {
            // Writes the field directly so the ApplyAll setter, and with it
            // MsgSourceFilterChanged, is skipped; only property notifications are raised.
            _applyToAll = false;
            RaisePropertyChanged(nameof(ApplyCurrent));
            RaisePropertyChanged(nameof(ApplyAll));
        }

        #region ISourceLinkFilter Members

        string ISourceLinkFilter.Search
        {
            get { return _strSearch; }
        }

        OnlineState? ISourceLinkFilter.OnlineState
        {
            get { return _onlineState; }
        }

        IEnumerable<Tag> ISourceLinkFilter.TagsInclude
        {
            // Only checked tags form the criterion; unchecked entries are ignored.
            get { return _viewTagsInclude.GetCheckedItems(); }
        }

        IEnumerable<Tag> ISourceLinkFilter.TagsExclude
        {
            get { return _viewTagsExclude.GetCheckedItems(); }
        }

        void ISourceLinkFilter.Reset()
        {
            ResetFilter();
        }

        #endregion

        public RelayCommand CommandReset
        {
            get { return _relayCmdReset ?? (_relayCmdReset = new RelayCommand(ActionReset, CanReset)); }
        }

        private void ActionReset(object objParams)
        {
            // The parameter selects the scope: "all" clears every criterion, "taginc" and "tagexc"
            // clear one tag list; any other value does nothing.
            switch (objParams.GetParameter(string.Empty))
            {
                case "all":
                    ResetFilter();
                    break;
                case "taginc":
                    TagsInclude.SetCheckedItems(i => false);
                    break;
                case "tagexc":
                    TagsExclude.SetCheckedItems(i => false);
                    break;
            }
        }

        private bool CanReset(object objParams)
        {
            if (_tagSource == null)
                return false;
            if (_viewTagsInclude == null)
                return false;
            if (_viewTagsExclude == null)
                return false;
            switch (objParams.GetParameter(string.Empty))
            {
                // Reset-all is enabled only when some criterion is set; the tag resets only when
                // that list has a checked tag.
                case "all": return _bHaveFilter;
                case "taginc": return TagsInclude.CheckedCount > 0;
                case "tagexc": return TagsExclude.CheckedCount > 0;
            }
            return false;
        }

        #region Implementation of IRefreshable

        DisplayElements IRefreshable.Elements => DisplayElements.CheckMarks;

        int IRefreshable.Frequency => 750;

        void IRefreshable.StartRefresh(DisplayElements displayElements)
        {
            // Tests the CheckMarks bit in the requested flags and passes it on as a bool.
            bool bCheckMarks = (displayElements & DisplayElements.CheckMarks) == DisplayElements.CheckMarks;
            _tagSource.StartRefresh(bCheckMarks);
        }

        #endregion

        #region Private Functions

        private bool Handler_SourceSelectorChanged(object sender, MsgSourceSelectorChanged sourceChanged)
        {
            // Returning true tells the mediator the message was handled.
            SourceSelection = SourceSelector.Selection;
            return true;
        }

        private void _viewTagsInclude_CheckChanged(BoundItemCollectionSync<Guid, Tag, WelmeLio.Core.MVVM.ViewModel.BoundTypesSync.ItemCheckSync<Guid, Tag>> sender, BoundCheckChangeSyncEventArgs<Guid, Tag> args)
        {
            // Include and exclude are kept exclusive: checking a tag here unchecks the entry at
            // the same index in the exclude list. This relies on both collections holding the same
            // tags in the same order.
            if (args.Item.IsChecked == true)
            {
                int intIndex = _viewTagsInclude.IndexOf(args.Item);
                _viewTagsExclude[intIndex].IsChecked = false;
            }
            UpdateHaveFilter();
            SendFilterChangedMessage();
        }

        private void _viewTagsExclude_CheckChanged(BoundItemCollectionSync<Guid, Tag, WelmeLio.Core.MVVM.ViewModel.BoundTypesSync.ItemCheckSync<Guid, Tag>> sender, BoundCheckChangeSyncEventArgs<Guid, Tag> args)
        {
            if (args.Item.IsChecked == true)
            {
                int intIndex = _viewTagsExclude.IndexOf(args.Item);
                _viewTagsInclude[intIndex].IsChecked = false;
            }
            UpdateHaveFilter();
            SendFilterChangedMessage();
        }

        /// <summary>
        /// Sends only when criteria exist, since toggling an empty filter does not change results.
        /// </summary>
        private void SendFilterChangedMessageEnabled()
        {
            if (!_holdUpdate.EventTest())
                return;
            if (HaveFilter)
            {
                Zone.Mediator.SendAll(this, new MsgSourceFilterChanged());
            }
        }

        private void SendFilterChangedMessage()
        {
            if (!_holdUpdate.EventTest())
                return;
            // While the filter is disabled, criteria changes are kept but not broadcast.
            if (!_bFilterEnabled)
                return;
            Zone.Mediator.SendAll(this, new MsgSourceFilterChanged());
        }

        private void ResetFilter()
        {
            try
            {
                // Each setter below would otherwise send its own message; with the hold taken they
                // go through the EventTest gate, and one message follows the release.
                _holdUpdate.Hold();
                Search = string.Empty;
                OnlineState = null;
                RatingMin = 0;
                RatingMax = 5;
                TagsInclude.SetCheckedItems(i => false);
                TagsExclude.SetCheckedItems(i => false);
            }
            finally
            {
                // Runs in finally so the hold is always released, even if a setter throws.
                if (_holdUpdate.Release())
                {
                    if (_bFilterEnabled)
                    {
                        SendFilterChangedMessage();
                    }
                }
            }
        }

        private bool UpdateHaveFilter()
        {
            // Any non-default criterion counts. Example: empty search, null online state, range
            // 0..5 and no checked tags gives false; lowering RatingMax to 4 makes it true.
            HaveFilter =
                !string.IsNullOrEmpty(_strSearch) ||
                _onlineState != null ||
                _intRatingMin > 0 ||
                _intRatingMax < 5 ||
                _viewTagsInclude.CheckedCount > 0 ||
                _viewTagsExclude.CheckedCount > 0;
            return HaveFilter;
        }

        #endregion
    }
}
