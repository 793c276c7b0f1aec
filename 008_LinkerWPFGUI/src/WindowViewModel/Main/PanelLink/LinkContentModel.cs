/*
 * Displays the combined content of every selected link in an embedded HTML view and offers copy,
 * add-links and auto-file commands on its selection. A selection change and each periodic refresh
 * start one async content fetch for the whole selection. Its completion is queued onto the UI
 * dispatcher and ignored unless its tracker is still current. A start request made while a fetch
 * is running cancels that fetch and sets a reprocess flag, so a new fetch begins once the running
 * one completes. The commands and HTML helpers match those in LinkBrowseModel.
 */
using Linker.Engine.Actions.Read;
using Linker.Engine.Constant;
using Linker.Engine.Exchange;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.WindowViewModel.AutoFile;
using Linker.WPFGUI.WindowViewModel.AutoFile.Params;
using Linker.WPFGUI.WindowViewModel.Main.Model;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink.Shared;
using mshtml;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using System;
using System.Windows;
using System.Windows.Input;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelLink
{
    public class LinkContentModel : LinkBaseModel
    {
        #region Fields

        /// <summary>
        /// Content document from the last completed fetch; null after a document change.
        /// </summary>
        private string _strDocumentContent;

        private IHTMLDocument2 _htmlDocument;

        private string _strContextLink;

        /// <summary>
        /// Non-null only while a content fetch is pending; compared by reference to drop stale
        /// completions.
        /// </summary>
        private ITracker _trackerLoad;

        /// <summary>
        /// Set when a start request cancels a running fetch, so the completion handler starts a new
        /// one.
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

        public LinkContentModel(ZoneArea zoneAreaParent)
            : base(zoneAreaParent)
        {
            // Skips model alignment inside the designer.
            if (!BaseCoreViewModel.InDesignMode())
            {
                this.AlignModels();
            }
        }

        #endregion Constructors

        #region Control model

        /// <summary>
        /// Drops the tracker so that a late completion is ignored.
        /// </summary>
        protected override void DisposeObject()
        {
            _trackerLoad = null;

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
                return LinkPanelType.Content;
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
        /// Unlike the page panel, any number of selected links from one upward is accepted, so no
        /// multi-selection message exists.
        /// </summary>
        public string LoadingMessage
        {
            get
            {
                if (_trackerLoad != null)
                {
                    return "Loading...";
                }
                else if (this.LinkSelection.Links.Count == 0)
                {
                    return "Select one or more links";
                }
                return String.Empty;
            }
        }

        public bool IsLoading
        {
            get
            {
                // Example: with 2 links selected and no pending fetch, this is false and the
                // browser is shown.
                return _trackerLoad != null || this.LinkSelection.Links.Count == 0;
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
        /// Forgets the pending fetch so that its result for the previous document fails the
        /// reference check.
        /// </summary>
        protected override void OnDocumentChanging()
        {
            _trackerLoad = null;

            base.OnDocumentChanging();
        }

        protected override void OnDocumentChanged()
        {
            // Notified through the setter, so bound views clear their content.
            this.DocumentContent = null;

            base.OnDocumentChanged();
        }

        /// <summary>
        /// Starts the fetch before the base handler runs.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            this.StartFetchContent();

            base.OnSelectionChanged();
        }

        #endregion Link event

        #region Commands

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
        /// Copies the selection's plain text and markup to the clipboard.
        /// </summary>
        private void ActionCopy(object obj)
        {
            InteractiveExchange.HTMLToClipBoard(this.HTMLSelectionText(), this.HTMLSelectionHTML());
        }

        /// <summary>
        /// Requires view rights, a live HTML document and a non-empty selection.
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
        /// Opens the rule-set editor inline in the main window, seeded with the selection's plain
        /// text.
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

        /// <summary>
        /// Runs the MSHTML SelectAll command on the live document.
        /// </summary>
        private void ActionSelectAll(object obj)
        {
            if (_htmlDocument == null)
            {
                return;
            }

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

            // Runs the MSHTML Unselect command to clear the selection.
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

            return (this.HTMLSelectionLength() > 0);
        }

        private void ActionCopyAll(object obj)
        {
            InteractiveExchange.HTMLToClipBoard(this.HTMLDocumentText(), this.HTMLDocumentHTML());
        }

        /// <summary>
        /// Depends on fetched content, not on the live document.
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
        /// Makes WPF run the selection-based CanExecute checks again, since they are not tied to
        /// property notifications.
        /// </summary>
        public void CheckCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Bubbles a request to open the URL up through the zone.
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
                return DisplayElements.TabContent;
            }
        }

        public override int Frequency
        {
            get
            {
                return 300;
            }
        }

        /// <summary>
        /// Unlike the page panel, every refresh fetches the content again, even when the selection
        /// is unchanged.
        /// </summary>
        public override void StartRefresh(DisplayElements displayElements)
        {
            this.StartFetchContent();
        }

        /// <summary>
        /// With no document this does nothing. When idle, it starts one fetch for the whole
        /// selection, which may hold zero links, and refreshes the loading state. When busy, it
        /// cancels the fetch and marks a restart.
        /// </summary>
        private void StartFetchContent()
        {
            if (this.HaveDocument == false)
            {
                return;
            }

            if (_trackerLoad == null)
            {
                _bReprocess = false;
                _trackerLoad = this.LinkerDocument.AsyncRead.StartFetchContent(this.LinkSelection.Links, AsyncFetchContentComplete);
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
            else
            {
                _trackerLoad.Cancel();
                _bReprocess = true;
            }
        }

        /// <summary>
        /// The callback may arrive off the UI thread, so handling is queued on the application
        /// dispatcher.
        /// </summary>
        private void AsyncFetchContentComplete(ITracker<FetchContentResult> tracker)
        {
            Delegate action = new Action<ITracker<FetchContentResult>>(SyncFetchContentComplete);
            Application.Current.Dispatcher.BeginInvoke(action, tracker);
        }

        /// <summary>
        /// Results from a tracker that is no longer current are dropped.
        /// </summary>
        private void SyncFetchContentComplete(ITracker<FetchContentResult> tracker)
        {
            if (!ReferenceEquals(tracker, _trackerLoad))
            {
                return;
            }

            // Cleared first so that a restarted StartFetchContent sees an idle state.
            _trackerLoad = null;

            FetchContentResult result = tracker.Result;
            // Written directly to the field, so DocumentContent is notified only when no restart
            // follows.
            _strDocumentContent = result.ContentDocument;

            if (_bReprocess)
            {
                this.StartFetchContent();
            }
            else
            {
                this.RaisePropertyChanged(nameof(this.DocumentContent));
                this.RaisePropertyChanged(nameof(this.LoadingMessage));
                this.RaisePropertyChanged(nameof(this.IsLoading));
                this.RaisePropertyChanged(nameof(this.ShowBrowser));
            }
        }

        #endregion Sampling

        #region HTML

        /// <summary>
        /// Length of the selection's HTML markup. It is 0 with no document, a non-text (control)
        /// range or empty markup.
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
        /// Returns the selection's markup, or an empty string.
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
        /// Returns the selection's plain text, or an empty string.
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
        /// Returns the body's outer HTML, or an empty string when there is no document.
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
        /// Returns the body's outer text, or an empty string when there is no document.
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
    }
}
