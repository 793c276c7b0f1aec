using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Linker.Engine.Constant;
using Linker.Engine.Actions.Read;
using Linker.Engine.Exchange;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink {
    /// <summary>
    /// Link detail panel
    /// </summary>
    public class LinkViewModel:LinkBaseModel {
        #region Class Variables
        /// <summary>
        /// Editable copy of the single selected link; null whenever the selection is not exactly
        /// one link or the document changed.
        /// </summary>
        private LinkEdit _linkEditView;
        private List<string> _linkFolders;
        private List<Tag> _linkTags;
        private List<OnlineMeta> _linkMeta;
        private List<PageLog> _linkHistory;
        private BitmapImage _bitmapIcon;
        private int? _intPageRating;
        private int? _intSiteRating;
        private ITracker _trackerLoad;
        /// <summary>
        /// Set when a selection change arrives while a fetch is outstanding, so the completion
        /// handler starts a fresh fetch instead of showing stale data.
        /// </summary>
        private bool _bReprocess;

        private RelayCommand _cmdOpenLink;
        private RelayCommand _cmdCopy;
        private RelayCommand _cmdUseInAutoFile;
        private RelayCommand _cmdEditItem;
        private RelayCommand _cmdDeleteItem;
        #endregion
        #region Constructor
        public LinkViewModel(ZoneArea zoneAreaParent) : base(zoneAreaParent) {
            if(!BaseCoreViewModel.InDesignMode()) {
                // Design-time instances skip model alignment, so the designer never touches the
                // zone registry.
                AlignModels();
            }
        }
        /// <summary>
        /// Frees resources allocated by this object
        /// </summary>
        protected override void DisposeObject() {
            // Dropping the tracker makes any late completion fail the identity check in
            // SyncFetchLinkComplete and be ignored.
            _trackerLoad=null;
            base.DisposeObject();
        }
        #endregion

        #region Public Properties
        public LinkEdit Link {
            get => _linkEditView;
            private set {
                // Raises on either a value change or a new instance, so a refetched link equal to
                // the old one still recomputes ratings and icon.
                if(!Equals(_linkEditView, value)||!ReferenceEquals(_linkEditView, value)) {
                    _linkEditView = value;
                    RaisePropertyChanged(nameof(Link));
                    // Ratings and icon are derived from the link, so they must follow every
                    // assignment, including null.
                    CheckRatings();
                    CheckIcon();
                }
            }
        }
        public List<string> Folders {
            get => _linkFolders;
            private set {
                if(!Equals(_linkFolders, value)||!ReferenceEquals(_linkFolders, value)) {
                    _linkFolders=value;
                    RaisePropertyChanged(nameof(Folders));
                }
            }
        }
        public List<Tag> Tags {
            get => _linkTags;
            private set {
                if(!Equals(_linkTags, value)||!ReferenceEquals(_linkTags, value)) {
                    _linkTags=value;
                    RaisePropertyChanged(nameof(Tags));
                }
            }
        }
        public List<OnlineMeta> Meta {
            get => _linkMeta;
            private set {
                if(!Equals(_linkMeta, value)||!ReferenceEquals(_linkMeta, value)) {
                    _linkMeta=value;
                    RaisePropertyChanged(nameof(Meta));
                }
            }
        }
        public List<PageLog> History {
            get => _linkHistory;
            private set {
                if(!Equals(_linkHistory, value)||!ReferenceEquals(_linkHistory, value)) {
                    _linkHistory=value;
                    RaisePropertyChanged(nameof(History));
                }
            }
        }
        public BitmapImage IconImage {
            get => _bitmapIcon;
            private set {
                // HaveIcon is computed from the field, so it needs its own notification whenever
                // the icon changes.
                if(SetAndNotify(ref _bitmapIcon, value, nameof(IconImage))) {
                    RaisePropertyChanged(nameof(HaveIcon));
                }
            }
        }

        public bool HaveIcon => _bitmapIcon!=null;
        /// <summary>
        /// Page rating used for two way binding with view
        /// </summary>
        public int? PageRating {
            get => _intPageRating;
            set {
                if(SetAndNotify(ref _intPageRating, value, nameof(PageRating))) {
                    // Only user edits reach this setter path; CheckRatings writes the fields
                    // directly so loading a link never triggers a rating update. The true flag
                    // selects the page rating.
                    LinkerDocument.AsyncUpdate.StartUpdateLinkRating(new LinkURL[] { LinkSelection.LinkSingle }, true,_intPageRating);
                    // The link list shows ratings too, so it is asked to redraw after the change.
                    Zone.Mediator.SendAll(this,new MsgRefreshView(DisplayElements.LinkList));
                }
            }
        }

        /// <summary>
        /// Site rating used for two way binding with view
        /// </summary>
        public int? SiteRating {
            get => _intSiteRating;
            set {
                if(SetAndNotify(ref _intSiteRating, value, nameof(SiteRating))) {
                    // The false flag selects the site rating rather than the page rating.
                    LinkerDocument.AsyncUpdate.StartUpdateLinkRating(new LinkURL[] { LinkSelection.LinkSingle }, false, _intSiteRating);
                    Zone.Mediator.SendAll(this,new MsgRefreshView(DisplayElements.LinkList));
                }
            }
        }
        /// <summary>
        /// Gets the message to display while we are waiting to load data from storage
        /// </summary>
        public string LoadingMessage {
            get {
                // Loading takes priority over selection hints; an empty string means exactly one
                // link is selected and loaded.
                return _trackerLoad!=null ? $"Loading..." : LinkSelection.LinkCount==0 ? "Select a link" : LinkSelection.LinkCount>1 ? "Select a single link" : String.Empty;
            }
        }
        /// <summary>
        /// Checks to see if we are still loading the detailed information for this panel based on localized tracker and selection
        /// </summary>
        public bool IsLoading {
            get {
                // True while a fetch is pending or the selection is not a single link, since the
                // panel has nothing to show in either case.
                return _trackerLoad!=null||LinkSelection.LinkCount!=1;
            }
        }
        /// <summary>
        /// Opens the link in the default browser based on CommandParamerter. If a command parameter is not passed nothing will happen.
        /// </summary>
        public ICommand CommandOpenLink {
            get => _cmdOpenLink??( _cmdOpenLink=new RelayCommand((objParams)=>ActionOpenLink(objParams),
                (objParams)=>CanOpenLink(objParams)) );
        }
        /// <summary>
        /// Copies this link to the clipboard as an exchange link
        /// </summary>
        public ICommand CommandCopy {
            get => _cmdCopy??( _cmdCopy=new RelayCommand((objParams)=>ActionCopy(objParams),
                (objParams)=>CanCopy(objParams)) );
        }
        /// <summary>
        /// Uses this link as the scratch for a new auto file rule
        /// </summary>
        public RelayCommand CommandUseInAutoFile {
            get => _cmdUseInAutoFile??( _cmdUseInAutoFile=new RelayCommand((objParams)=>ActionUseInAutoFile(objParams),
                (objParams)=>CanUseInAutoFile(objParams)) );
        }
        /// <summary>
        /// Starts the process of opening this link into the link editor modal dialog
        /// </summary>
        public ICommand CommandEditItem {
            get => _cmdEditItem??( _cmdEditItem=new RelayCommand((objParams)=>ActionEditLink(objParams),
                (objParams)=>CanEditLink(objParams)) );
        }
        /// <summary>
        /// Starts the process of deleting all currently selected links
        /// </summary>
        public ICommand CommandDeleteItem {
            get => _cmdDeleteItem??( _cmdDeleteItem=new RelayCommand((objParams)=>ActionDeleteLinks(objParams),
                (objParams)=>CanDeleteLinks(objParams)) );
        }
        #endregion
        #region CommandAction & CommandCan
        /// <summary>
        /// Opens the link in the default browser based on CommandParamerter.
        /// If a command parameter is not passed nothing will happen.
        /// </summary>
        /// <param name="objParams"><see cref="String"/> with url to open</param>
        private void ActionOpenLink(object objParams) {
            //If the passed URL string was not null then open it in the users default browser
            if(objParams is string strParam&&!string.IsNullOrEmpty(strParam))
                Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strParam));
        }

        private bool CanOpenLink(object objParams) {
            // Requires a loaded link and any string parameter; an empty string passes here but is
            // ignored by ActionOpenLink.
            return _linkEditView==null ? false : objParams is string;
        }

        private void ActionCopy(object objParams) {
            if(_linkEditView==null)
                return;
            InteractiveExchange.SetClipboardText(_linkEditView.ToLinkExchange().AsText());
        }

        private bool CanCopy(object objParams) {
            return _linkEditView==null ? false : true;
        }

        private void ActionUseInAutoFile(object objParam) {
            if(_linkEditView==null)
                return;
            var editParams = new AutoFileEditParams(LinkerDocument);
            // The rule editor is shown inline within the main window, so the main window model is
            // looked up as its host.
            var mainModel = Zone.Registery.Locate<WindowMainModel>();

            // The link text is used as sample input for the new rule.
            editParams.ScratchText=_linkEditView.ToLinkExchange().AsText();

            ViewManager.ShowViewInline<WindowEditRuleSetModel>(mainModel,(re)=>re.EditSource=editParams);
        }

        private bool CanUseInAutoFile(object objParam) {
            return _linkEditView==null ? false : true;
        }

        private void ActionEditLink(object objParams) {
            // Edit and delete are delegated to the link container, which owns the current
            // selection.
            LinkContainer.CommandEditItem.Execute(null);
        }

        private bool CanEditLink(object objParams) {
            // Null container disables the command, which also protects ActionEditLink from a null
            // dereference.
            return LinkContainer==null ? false : LinkContainer.CommandEditItem.CanExecute(null);
        }

        private void ActionDeleteLinks(object objParams) {
            LinkContainer.CommandDeleteItem.Execute(null);
        }
        private bool CanDeleteLinks(object objParams) {
            return LinkContainer==null ? false : LinkContainer.CommandDeleteItem.CanExecute(null);
        }
        #endregion

        #region BaseLinkboxModel Overrides
        protected override void OnDocumentChanging() {
            base.OnDocumentChanging();
        }
        protected override void OnDocumentChanged() {
            // Clears data tied to the old document before the base class raises its own change
            // handling.
            Link=null;
            Meta=null;
            History=null;
            base.OnDocumentChanged();
        }
        protected override void OnSelectionChanged() {
            // Fetch starts before the base raises LinksIDsChanged, so listeners already see the
            // loading state.
            StartFetchLink();
            base.OnSelectionChanged();
        }
        #endregion
        #region ILinkPanel
        /// <summary>
        /// Gets the meta type this panel will show when selected
        /// </summary>
        public override LinkPanelType PanelType { get => LinkPanelType.Link; }
        /// <summary>
        /// Gets which elements of this panel need to be updated
        /// </summary>
        public override DisplayElements Elements { get => DisplayElements.PanelDetail; }

        /// <summary>
        /// Refresh frequency of this panel
        /// </summary>
        public override int Frequency => 250;

        /// <summary>
        /// Any refresh request refetches the whole link; the requested elements are not used to
        /// narrow it.
        /// </summary>
        public override void StartRefresh(DisplayElements displayElements) {
            StartFetchLink();
        }

        private void StartFetchLink() {
            if(!HaveDocument)
                return;
            // Only one fetch is outstanding at a time; a second request cancels the first and is
            // replayed on completion.
            if(_trackerLoad==null) {
                LinkURL linkRead = LinkSelection.LinkSingle;
                // Cleared before starting so a replayed fetch does not loop again unless another
                // change arrives.
                _bReprocess=false;
                if(linkRead!=null) {
                    //Start the fetch and subscribe to its completion
                    _trackerLoad=LinkerDocument.AsyncRead.StartFetchLink(linkRead,true,AsyncFetchLinkComplete);
                } else {
                    //Remote any data on the current link, as we are not singular
                    Link=null;
                    // Folders and tags are cleared here but not on document change.
                    Folders=null;
                    Tags=null;
                    Meta=null;
                    History=null;
                }
                //We are now in a waiting state for the search, update these fields
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            } else {
                //Already have a request out, cancel it and set a flag to rerequest when its done
                _trackerLoad.Cancel();
                // The cancelled tracker still completes; its result is applied and this flag then
                // starts the replacement fetch.
                _bReprocess=true;
            }
        }

        /// <summary>
        /// Gets the results of an async task and marshals the result back to the main thread
        /// </summary>
        /// <param name="tracker">The <see cref="ITracker"/> object containing the <see cref="FetchLinkResult"/> from the task</param>
        private void AsyncFetchLinkComplete(ITracker<FetchLinkResult> tracker) {
            //Invoke our next operation on the main thread
            Action<ITracker<FetchLinkResult>> syncCall = SyncFetchLinkComplete;
            // The tracker calls back on a worker thread; bound properties must be set on the UI
            // dispatcher.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(syncCall, tracker);
        }

        /// <summary>
        /// Syncronously pass over the results of an successful  fetch-link-task the data paths for this view
        /// </summary>
        /// <param name="tracker"></param>
        private void SyncFetchLinkComplete(ITracker<FetchLinkResult> tracker) {
            //Check to see if this completed tracker is our last known tracker, if not our request was canceled and another started
            if(tracker != _trackerLoad)
                return;
            // Cleared before applying results so StartFetchLink below sees no outstanding request
            // and can start a new one.
            _trackerLoad=null;
            var result = tracker.Result;
            Link=result.Link;
            Folders=result.ListFolders;
            Tags=result.ListTags;
            Meta=result.Meta;
            History=result.Log;
            if(_bReprocess) {
                // Skips the loading notifications because StartFetchLink raises them itself.
                StartFetchLink();
            } else {
                RaisePropertyChanged(nameof(LoadingMessage));
                RaisePropertyChanged(nameof(IsLoading));
            }
        }
        #endregion
        #region Private Functions
        private void CheckRatings() {
            if(_linkEditView!=null) {
                // Writes the backing fields instead of the properties so the setters do not send a
                // rating update back to storage.
                _intPageRating=_linkEditView.Page.Rating;
                _intSiteRating = _linkEditView.Site.Rating;
            } else {
                _intPageRating=null;
                _intSiteRating =null;
            }
            RaisePropertyChanged(nameof(PageRating));
            RaisePropertyChanged(nameof(SiteRating));
        }
        private void CheckIcon() {
            BitmapImage bitmapIcon = null;
            if(_linkEditView != null && HaveDocument && _linkEditView.HasPossibleIcon())
                bitmapIcon = LinkerDocument.AsyncRead.FetchIcon(_linkEditView.SiteOnline.IconPath, true);
            IconImage = bitmapIcon;
        }
        #endregion
    }

}
