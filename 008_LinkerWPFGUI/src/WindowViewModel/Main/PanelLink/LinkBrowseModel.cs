/*
 * Displays the single selected link as a fetched web page in an embedded HTML view, together with
 * the link's stored details and site icon. A selection change or a periodic refresh starts two
 * independent async fetches: one for the link record (feeding Link and IconImage) and one for the
 * page at the link's URL (feeding DocumentContent). Each completion is queued onto the UI
 * dispatcher and dropped unless its tracker is still the current one. A start request made while a
 * fetch is running cancels it and sets a shared reprocess flag, so a new fetch begins when the
 * running one completes. The view hands in its IHTMLDocument2, and the commands read the selection
 * or the whole body from it.
 */
using Linker.Engine.Actions.Read;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using mshtml;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Serialisation.Shared;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
{
    public class LinkBrowseModel : LinkBaseModel
    {
        #region Fields

        /// <summary>
        /// Link record from the last completed link fetch; null when the selection holds no single
        /// link.
        /// </summary>
        private LinkEdit _linkEditView;

        private BitmapImage _bitmapIcon;

        /// <summary>
        /// URL of the single selected link; a changed value clears the shown page and starts a page
        /// fetch.
        /// </summary>
        private string _currentLocation;

        /// <summary>
        /// HTML text of the fetched page; ClosePage sets it to empty, and a document change sets it
        /// to null.
        /// </summary>
        private string _strDocumentContent;

        /// <summary>
        /// Live document supplied by the view; while it is null most commands are disabled.
        /// </summary>
        private IHTMLDocument2 _htmlDocument;

        /// <summary>
        /// When non-empty, Add Links sends this text instead of the current selection.
        /// </summary>
        private string _strContextLink;

        /// <summary>
        /// Non-null only while a link fetch is pending; its identity is used to reject stale
        /// completions.
        /// </summary>
        private ITracker _trackerLoadLink;

        /// <summary>
        /// Non-null only while a page fetch is pending; compared by reference in
        /// SyncFetchPageComplete.
        /// </summary>
        private ITracker _trackerLoadPage;

        /// <summary>
        /// One flag serves both fetches: it is set when a start request cancels a running fetch,
        /// and cleared by whichever fetch starts next.
        /// </summary>
        private bool _bReprocess;

        #region Command fields

        private RelayCommand _cmdCopy;

        private RelayCommand _cmdAddLinks;

        private RelayCommand _cmdUseInAutoFile;

        private RelayCommand _cmdSelectAll;

        private RelayCommand _cmdSelectNone;

        private RelayCommand _cmdCopyAll;

        #endregion Command fields

        #endregion Fields

        #region Constructors

        public LinkBrowseModel(ZoneArea zoneAreaParent)
            : base(zoneAreaParent)
        {
            // Skips model alignment inside the designer, where no application zone exists.
            if (!BaseCoreViewModel.InDesignMode())
            {
                this.AlignModels();
            }
        }

        #endregion Constructors

        #region Control model

        /// <summary>
        /// Dropping the trackers makes any later completion fail the ReferenceEquals check, so it
        /// is ignored.
        /// </summary>
        protected override void DisposeObject()
        {

            _trackerLoadLink = null;
            _trackerLoadPage = null;

            base.DisposeObject();
        }

        #endregion Control model

        #region Properties

        public override bool IsLarge
        {
            get
            {
                return true;
            }
        }

        public override LinkPanelType PanelType
        {
            get
            {
                return LinkPanelType.Page;
            }
        }

        public LinkEdit Link
        {
            get
            {
                return _linkEditView;
            }
            // A change raises Link and then recomputes the icon, so IconImage always follows the
            // current link record.
            private set
            {
                if (!object.Equals(_linkEditView, value) || _linkEditView != value)
                {
                    _linkEditView = value;

                    this.RaisePropertyChanged(nameof(this.Link));

                    this.CheckIcon();
                }
            }
        }

        public string CurrentLocation
        {
            get
            {
                return _currentLocation;
            }
            private set
            {
                // Only a changed URL clears the page and refetches, so a periodic refresh on the
                // same link leaves the shown page alone.
                if (this.SetAndNotify(ref _currentLocation, value))
                {
                    this.ClosePage();

                    this.StartFetchPage(_currentLocation);
                }
            }
        }

        public string DocumentContent
        {
            get
            {
                return _strDocumentContent;
            }
            private set
            {
                this.SetAndNotify(ref _strDocumentContent, value);
            }
        }

        /// <summary>
        /// No change notification is raised; commands read this field inside their CanExecute
        /// checks, and CheckCommands forces WPF to run those checks again.
        /// </summary>
        public IHTMLDocument2 HTMLDocument
        {
            get
            {
                return _htmlDocument;
            }
            set
            {
                _htmlDocument = value;
            }
        }

        public BitmapImage IconImage
        {
            get
            {
                return _bitmapIcon;
            }
            private set
            {
                // HaveIcon is derived from the icon field, so it is notified alongside IconImage.
                if (this.SetAndNotify(ref _bitmapIcon, value))
                {
                    this.RaisePropertyChanged(nameof(HaveIcon));
                }
            }
        }

        public bool HaveIcon
        {
            get
            {
                return _bitmapIcon != null;
            }
        }

        public string ContextLink
        {
            get
            {
                return _strContextLink;
            }
            set
            {
                this.SetAndNotify(ref _strContextLink, value);
            }
        }

        /// <summary>
        /// "Loading..." appears only while both fetches are pending. For example, once the link
        /// fetch has finished and the page is still loading, one selected link gives an empty
        /// message.
        /// </summary>
        public string LoadingMessage
        {
            get
            {
                if (_trackerLoadLink != null && _trackerLoadPage != null)
                {
                    return "Loading...";
                }
                else if (this.LinkSelection.Links.Count == 0)
                {
                    return "Select a link";
                }
                else if (this.LinkSelection.Links.Count > 1)
                {
                    return "Select a single link";
                }
                return String.Empty;
            }
        }

        public bool IsLoading
        {
            get
            {
                // Example: with 0 or 3 links selected this is true whatever the trackers hold, so
                // the browser is hidden.
                return (_trackerLoadLink != null && _trackerLoadPage != null) || this.LinkSelection.Links.Count != 1;
            }
        }

        public bool ShowBrowser
        {
            get
            {
                return !this.IsLoading;
            }
        }

        #endregion Properties

        #region Link event

        /// <summary>
        /// Forgetting the trackers makes results that belong to the previous document fail the
        /// reference check.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            _trackerLoadLink = null;
            _trackerLoadPage = null;

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            this.DocumentContent = null;

            base.OnDocumentChanged();
        }

        /// <summary>
        /// Starts the link fetch first. Assigning CurrentLocation starts the page fetch only when
        /// the URL differs, and a multi-link or empty selection gives a null location.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            this.StartFetchLink();

            LinkURL link = this.LinkSelection.LinkSingle;
            this.CurrentLocation = link?.URL;

            base.OnSelectionChanged();
        }

        #endregion Link event

        #region Commands

        /// <summary>
        /// Each command is created on first access and then cached.
        /// </summary>
        public RelayCommand CommandCopy
        {
            get
            {
                return _cmdCopy ?? (_cmdCopy = new RelayCommand(ActionCopy, CanCopy));
            }
        }

        public RelayCommand CommandAddLinks
        {
            get
            {
                return _cmdAddLinks ?? (_cmdAddLinks = new RelayCommand(ActionAddLinks, CanAddLinks));
            }
        }

        public RelayCommand CommandUseInAutoFile
        {
            get
            {
                return _cmdUseInAutoFile ?? (_cmdUseInAutoFile = new RelayCommand(ActionUseInAutoFile, CanUseInAutoFile));
            }
        }

        public RelayCommand CommandSelectAll
        {
            get
            {
                return _cmdSelectAll ?? (_cmdSelectAll = new RelayCommand(ActionSelectAll, CanSelectAll));
            }
        }

        public RelayCommand CommandSelectNone
        {
            get
            {
                return _cmdSelectNone ?? (_cmdSelectNone = new RelayCommand(ActionSelectNone, CanSelectNone));
            }
        }

        public RelayCommand CommandCopyAll
        {
            get
            {
                return _cmdCopyAll ?? (_cmdCopyAll = new RelayCommand(ActionCopyAll, CanCopyAll));
            }
        }

        /// <summary>
        /// Puts both the plain text and the HTML markup of the current selection on the clipboard.
        /// </summary>
        private void ActionCopy(object obj)
        {
            InteractiveExchange.HTMLToClipBoard(this.HTMLSelectionText(), this.HTMLSelectionHTML());
        }

        /// <summary>
        /// Requires view rights on the document, a live HTML document and a non-empty selection.
        /// </summary>
        private bool CanCopy(object obj)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(this.LinkerDocument))
            {
                return false;
            }

            if (_htmlDocument == null)
            {
                return false;
            }

            return (this.HTMLSelectionLength() > 0);
        }

        private void ActionAddLinks(object obj)
        {
            Linker.WPFGUI.Messages.MsgAddLinksText msg = new Linker.WPFGUI.Messages.MsgAddLinksText();

            // A context link, when set, takes priority over the selected HTML.
            msg.SourceText = String.IsNullOrEmpty(_strContextLink) ? this.HTMLSelectionHTML() : _strContextLink;

            // Broadcasts the text through the zone mediator to every listener.
            this.Zone.Mediator.SendAll(this, msg);
        }

        private bool CanAddLinks(object obj)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(this.LinkerDocument))
            {
                return false;
            }

            if (_htmlDocument == null)
            {
                return false;
            }

            return (!String.IsNullOrEmpty(_strContextLink) || this.HTMLSelectionLength() > 0);
        }

        /// <summary>
        /// Opens the rule-set editor inline in the main window and seeds its scratch text with the
        /// plain text of the selection.
        /// </summary>
        private void ActionUseInAutoFile(object objParam)
        {
            AutoFileEditParams editSource = new AutoFileEditParams(this.LinkerDocument);
            WindowMainModel window = this.Zone.Registery.Locate<WindowMainModel>();

            editSource.ScratchText = this.HTMLSelectionText();

            this.ViewManager.ShowViewInline<WindowViewModel.AutoFile.WindowEditRuleSetModel>(window,
                re => re.EditSource = editSource);
        }

        private bool CanUseInAutoFile(object objParam)
        {
            if (!Engine.Document.DocumentCapabilities.CanUpdate(this.LinkerDocument))
            {
                return false;
            }

            if (_htmlDocument == null)
            {
                return false;
            }

            return (this.HTMLSelectionLength() > 0);
        }

        private void ActionSelectAll(object obj)
        {
            if (_htmlDocument == null)
            {
                return;
            }

            // Runs the MSHTML SelectAll editing command on the live document.
            _htmlDocument.execCommand("SelectAll", true, null);
        }

        private bool CanSelectAll(object obj)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(this.LinkerDocument))
            {
                return false;
            }

            if (_htmlDocument == null)
            {
                return false;
            }

            return true;
        }

        private void ActionSelectNone(object obj)
        {
            if (_htmlDocument == null)
            {
                return;
            }

            // Runs the MSHTML Unselect command, which clears the selection in the view.
            _htmlDocument.execCommand("Unselect", true, null);
        }

        private bool CanSelectNone(object obj)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(this.LinkerDocument))
            {
                return false;
            }

            if (_htmlDocument == null)
            {
                return false;
            }

            // Enabled only when there is a selection to clear.
            return (this.HTMLSelectionLength() > 0);
        }

        private void ActionCopyAll(object obj)
        {
            InteractiveExchange.HTMLToClipBoard(this.HTMLDocumentText(), this.HTMLDocumentHTML());
        }

        /// <summary>
        /// Tests the fetched content rather than the live document; ActionCopyAll still returns
        /// empty strings when no document has been supplied.
        /// </summary>
        private bool CanCopyAll(object obj)
        {
            if (!Engine.Document.DocumentCapabilities.CanView(this.LinkerDocument))
            {
                return false;
            }

            return (!String.IsNullOrEmpty(_strDocumentContent));
        }

        /// <summary>
        /// The selection-based CanExecute checks are not tied to property notifications, so the
        /// view calls this to make WPF run them again.
        /// </summary>
        public void CheckCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Bubbles a request to open the given URL up through the zone.
        /// </summary>
        public void NavigateTo(string strURL)
        {
            this.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strURL));
        }

        #endregion Commands

        #region Sampling

        public override DisplayElements Elements
        {
            get
            {
                return DisplayElements.TabPage;
            }
        }

        public override int Frequency
        {
            get
            {
                return 750;
            }
        }

        /// <summary>
        /// Repeats the selection-change steps: the link record is always fetched again, but the
        /// page is fetched again only if the URL has changed.
        /// </summary>
        public override void StartRefresh(DisplayElements displayElements)
        {
            this.StartFetchLink();

            LinkURL link = this.LinkSelection.LinkSingle;
            this.CurrentLocation = link?.URL;
        }

        /// <summary>
        /// With no document this does nothing. When idle, it clears the reprocess flag and either
        /// starts a fetch for the single link or clears Link, then refreshes the loading state.
        /// When busy, it cancels the running fetch and marks a restart.
        /// </summary>
        private void StartFetchLink()
        {
            if (this.HaveDocument == false)
            {
                return;
            }

            if (_trackerLoadLink == null)
            {
                LinkURL link = this.LinkSelection.LinkSingle;
                _bReprocess = false;
                if (link != null)
                {
                    _trackerLoadLink = this.LinkerDocument.AsyncRead.StartFetchLink(link, false, AsyncFetchLinkComplete);
                }
                else
                {
                    this.Link = null;
                }
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
            else
            {
                _trackerLoadLink.Cancel();
                _bReprocess = true;
            }
        }

        /// <summary>
        /// The callback may arrive off the UI thread, so handling is queued on the application
        /// dispatcher.
        /// </summary>
        private void AsyncFetchLinkComplete(ITracker<FetchLinkResult> tracker)
        {
            Delegate action = new Action<ITracker<FetchLinkResult>>(SyncFetchLinkComplete);
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        private void SyncFetchLinkComplete(ITracker<FetchLinkResult> tracker)
        {
            // Ignores results from trackers that were replaced, cancelled by a document change or
            // dropped on dispose.
            if (!ReferenceEquals(tracker, _trackerLoadLink))
            {
                return;
            }

            // Cleared before the restart check so that a restarted StartFetchLink sees an idle
            // state and begins a new fetch.
            _trackerLoadLink = null;

            FetchLinkResult result = tracker.Result;
            // Assigning Link also triggers CheckIcon.
            this.Link = result.Link;

            // A restart raises the loading notifications itself, so they are raised here only when
            // no restart happens.
            if (_bReprocess)
            {
                this.StartFetchLink();
            }
            else
            {
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
        }

        /// <summary>
        /// Ignores requests when there is no document or the URL is blank. Otherwise it uses the
        /// same idle-or-cancel scheme as StartFetchLink, with the page tracker.
        /// </summary>
        private void StartFetchPage(string strURL)
        {
            if (this.HaveDocument == false)
            {
                return;
            }

            if (String.IsNullOrWhiteSpace(strURL))
            {
                return;
            }

            if (_trackerLoadPage == null)
            {
                ILinkerResourceService source = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                _bReprocess = false;

                _trackerLoadPage = source.AquisitionManager.FetchDisplayPage(strURL, AsyncFetchPageComplete);
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
            else
            {
                _trackerLoadPage.Cancel();
                _bReprocess = true;
            }
        }

        /// <summary>
        /// Marshals the page completion onto the UI dispatcher, as AsyncFetchLinkComplete does.
        /// </summary>
        private void AsyncFetchPageComplete(ITracker tracker)
        {
            Delegate action = new Action<ITracker>(SyncFetchPageComplete);
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        private void SyncFetchPageComplete(ITracker tracker)
        {
            if (!ReferenceEquals(tracker, _trackerLoadPage))
            {
                return;
            }

            _trackerLoadPage = null;

            try
            {
                {
                    // An HTML result has its text buffer stored directly in the field, without a
                    // notification, and is then disposed whether or not it was HTML.
                    Linker.Engine.AsyncOperation.OnlineAquisition.Result.ResultDisplayPageAquired result = tracker.Result as Linker.Engine.AsyncOperation.OnlineAquisition.Result.ResultDisplayPageAquired;
                    if (result != null)
                    {
                        if (result.ContentType.IsHTML())
                        {
                            _strDocumentContent = result.TextBuffer.ToString();
                        }
                        result.Dispose();
                    }
                }

                {
                    // For a binary buffer, image and script content has its stream opened and
                    // closed with nothing read; other types are only disposed.
                    ResultFetchBinaryBuffer result = tracker.Result as ResultFetchBinaryBuffer;
                    if (result != null)
                    {
                        switch (result.ContentType.MainType)
                        {
                            case "image":
                                using (result.OpenStream())
                                {
                                    // nothing to do
                                }
                                break;
                            case "text":
                            case "application":
                                if (result.ContentType.IsScript())
                                {
                                    using (result.OpenStream())
                                    {
                                        // nothing to do
                                    }
                                }
                                break;
                        }
                        result.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }

            // With a restart pending, the current location is fetched again and the content
            // notification waits for that fetch.
            if (_bReprocess)
            {
                this.StartFetchPage(_currentLocation);
            }
            else
            {
                // DocumentContent is notified here because the field was written directly above.
                this.RaisePropertyChanged(nameof(this.DocumentContent));
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
        }

        /// <summary>
        /// Uses an empty string rather than null, which CanCopyAll also treats as having no
        /// content.
        /// </summary>
        private void ClosePage()
        {
            _strDocumentContent = String.Empty;

            this.RaisePropertyChanged(nameof(this.DocumentContent));
        }

        #endregion Sampling

        #region HTML

        /// <summary>
        /// Measures the length of the selection's HTML markup, not its text. It returns 0 when
        /// there is no document, when the range is not a text range (a control selection), or when
        /// the markup is empty.
        /// </summary>
        private int HTMLSelectionLength()
        {
            if (_htmlDocument != null)
            {
                IHTMLTxtRange range = _htmlDocument.selection.createRange() as IHTMLTxtRange;
                if (range != null && !String.IsNullOrEmpty(range.htmlText))
                {
                    return range.htmlText.Length;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the selection's markup, or an empty string when there is no document, no text
        /// range or no markup.
        /// </summary>
        private string HTMLSelectionHTML()
        {
            if (_htmlDocument != null)
            {
                IHTMLTxtRange range = _htmlDocument.selection.createRange() as IHTMLTxtRange;
                if (range != null)
                {
                    return (!String.IsNullOrEmpty(range?.htmlText)) ? range.htmlText : String.Empty;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same as HTMLSelectionHTML, but returns the range's plain text.
        /// </summary>
        private string HTMLSelectionText()
        {
            if (_htmlDocument != null)
            {
                IHTMLTxtRange range = _htmlDocument.selection.createRange() as IHTMLTxtRange;
                if (range != null)
                {
                    return (!String.IsNullOrEmpty(range?.text)) ? range.text : String.Empty;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the whole body's outer HTML, or an empty string.
        /// </summary>
        private string HTMLDocumentHTML()
        {
            if (_htmlDocument != null)
            {
                return (!String.IsNullOrEmpty(_htmlDocument?.body.outerHTML)) ? _htmlDocument.body.outerHTML : String.Empty;
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns the whole body's outer text, or an empty string.
        /// </summary>
        private string HTMLDocumentText()
        {
            if (_htmlDocument != null)
            {
                return (!String.IsNullOrEmpty(_htmlDocument?.body.outerText)) ? _htmlDocument.body.outerText : String.Empty;
            }
            return String.Empty;
        }

        #endregion HTML

        #region Icon

        /// <summary>
        /// An icon is requested only for a link with a document loaded whose record reports a
        /// possible icon. In every other case IconImage is set to null, which also clears HaveIcon.
        /// </summary>
        private void CheckIcon()
        {
            BitmapImage icon = null;
            if (_linkEditView != null && this.HaveDocument)
            {
                if (_linkEditView.HasPossibleIcon())
                {
                    icon = this.LinkerDocument.AsyncRead.FetchIcon(_linkEditView.SiteOnline.IconPath, true);
                }
            }
            this.IconImage = icon;
        }

        #endregion Icon
    }
}
