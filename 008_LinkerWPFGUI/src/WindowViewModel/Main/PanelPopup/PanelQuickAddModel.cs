/*
 * Drives a popup that takes a typed or pasted URL, looks it up and offers it for insertion as an
 * HTML link. Setting LinkLocation parses the text and starts a chain of background jobs. First the
 * link is looked up in the current document. Only when no stored link comes back and no restart is
 * pending does an online page analysis run, followed by an icon download if no icon is shown yet.
 * Each job's callback is moved onto the WPF dispatcher, where the matching Sync handler ignores
 * stale trackers, updates LinkStored or LinkEdit and raises the status properties. All three jobs
 * share one restart flag, and any restart begins again at the document lookup.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineAquisition.Result;
using System;
using System.Windows.Media;
using Linker.WPFGUI.Messages;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;
using Linker.WPFGUI.WindowViewModel.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using Linker.Engine.Actions.Read;
using System.Windows.Input;
using Linker.Engine.Document;
using Linker.Engine.Exchange.Constant;
using Linker.Engine.Mapper;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.WEB.Extensions;
namespace Linker.WPFGUI.WindowViewModel.Main.PanelPopup
{
    public class PanelQuickAddModel : LinkerDocumentViewModel, IPopupPanel
    {
        #region "Private variables"

        /// <summary>
        /// Parsed form of _strLinkURL, or null when the text did not parse; a null value keeps the
        /// setter from closing state and keeps the fetches from starting.
        /// </summary>
        private LinkURL _linkUrlCurrent = null;
        private string _strLinkURL = null;

        /// <summary>
        /// Link found in the document by the last lookup; LinkEdit starts as a clone of it, or as a
        /// fresh LinkEdit for the URL when none was found.
        /// </summary>
        private LinkEdit _linkStored = null;
        private LinkEdit _linkEdit = null;

        /// <summary>
        /// Bytes of the downloaded online icon; cleared whenever a new lookup starts or the icon
        /// download fails.
        /// </summary>
        private byte[] _abIcon = null;

        private RelayCommand _cmdAddTextLinks = null;

        /// <summary>
        /// Each tracker is non-null only while its job runs, which is what HasBackground and the
        /// Checking status read.
        /// </summary>
        private ITracker _trackerFetchLink = null;
        private ITracker _trackerFetchPage = null;
        private ITracker _trackerFetchOnlineIcon = null;

        /// <summary>
        /// Set when a Start method finds its job already running: that job is cancelled, and its
        /// completion handler, seeing the flag, restarts from the document lookup. One flag serves
        /// all three jobs, and each successful Start clears it.
        /// </summary>
        private bool _bReprocess = false;

        private ImageSource _bitmapIcon = null;

        #endregion

        #region "Constructor"

        public PanelQuickAddModel(ZoneBase zoneAreaParent)
            : base(zoneAreaParent)
        {
            if (!BaseCoreViewModel.InDesignMode())
            {
                AlignModels();
            }
        }

        #endregion

        #region "Cleanup"

        protected override void DisposeObject()
        {
            base.DisposeObject();
        }

        #endregion

        #region "Document"

        protected override void OnDocumentChanging()
        {
            base.OnDocumentChanging();
        }


        protected override void OnDocumentChanged()
        {
            // The getters read only the trackers and links, so this just makes bindings re-read
            // them against the new document.
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            base.OnDocumentChanged();
        }

        #endregion
        #region "Properties"

        public string LinkLocation
        {
            get
            {
                return _strLinkURL;
            }

            set
            {
                // Only a real change of text does anything; assigning the same string leaves
                // running jobs alone.
                if (!Equals(_strLinkURL, value))
                {
                    // State from the previous URL is torn down only if that URL parsed, since
                    // unparsable text never opened anything; closing drops the stored link, the
                    // edit copy, the icon bytes and the shown icon.
                    if (_linkUrlCurrent != null)
                    {
                        Stored_Close(true);
                        Editable_Close();
                        _strLinkURL = string.Empty;
                        _linkUrlCurrent = null;
                    }
                    _strLinkURL = value;
                    // A new parsable URL starts the document lookup at once, so quick typing may
                    // cancel and restart it; the restart uses whatever URL is current when the
                    // cancelled job reports back.
                    _linkUrlCurrent = LinkURL.TryParse(value);
                    if (_linkUrlCurrent != null)
                    {
                        StartFecthLinkEdit(_linkUrlCurrent);
                    }
                    RaisePropertyChanged("LinkLocation");
                }
            }
        }

        public LinkEdit LinkStored
        {
            get
            {
                return _linkStored;
            }

            private set
            {
                if (!ReferenceEquals(_linkStored, value))
                {
                    _linkStored = value;

                    RaisePropertyChanged("LinkStored");
                    RaisePropertyChanged("HaveStoredLink");
                }
            }
        }

        public bool HaveStoredLink
        {
            get
            {
                return (_linkStored != null);
            }
        }

        public LinkEdit LinkEdit
        {
            get
            {
                return _linkEdit;
            }

            private set
            {
                if (!ReferenceEquals(_linkEdit, value))
                {
                    _linkEdit = value;

                    RaisePropertyChanged("LinkEdit");
                    RaisePropertyChanged("HaveEditLink");
                }
            }
        }

        public bool HaveEditLink
        {
            get
            {
                return (_linkEdit != null);
            }
        }

        public bool HasBackground
        {
            get
            {
                return ((_trackerFetchLink != null)
                    || (_trackerFetchPage != null)
                    || (_trackerFetchOnlineIcon != null));
            }
        }

        /// <summary>
        /// Priority order: a running job gives Checking even if a stored link is known; otherwise a
        /// stored link gives LocalData; otherwise an edit copy whose page was reported Online gives
        /// Internet; else None. For example, after a lookup found nothing and the analysis marked
        /// the page Online, the status reads Internet.
        /// </summary>
        public StoredStatus StoredLinkStatus
        {
            get
            {
                if (HasBackground)
                {
                    return StoredStatus.Checking;
                }
                else if (HaveStoredLink)
                {
                    return StoredStatus.LocalData;
                }
                else if ((_linkEdit != null) && (_linkEdit.PageOnline?.OnlineStatus == Storage.Contract.Constant.OnlineState.Online))
                {
                    return StoredStatus.Internet;
                }
                return StoredStatus.None;
            }
        }

        public ImageSource IconImage
        {
            get
            {
                // With no icon loaded the getter falls back to the application resource
                // imageEarthLink; FindResource throws if that key is missing.
                if (_bitmapIcon == null)
                {
                    return (ImageSource)System.Windows.Application.Current.FindResource("imageEarthLink");
                }
                return _bitmapIcon;
            }
            private set { SetAndNotify(ref _bitmapIcon, value, "IconImage"); }
        }

        #endregion
        #region "Commands"

        #region "Command AddTextLinks"

        public ICommand CommandAddTextLinks
        {
            get
            {
                return _cmdAddTextLinks ?? (_cmdAddTextLinks = new RelayCommand(ActionAddTextLinks, CanAddTextLinks));
            }
        }
        private void ActionAddTextLinks(object obj)
        {
            var outMessage = new MsgAddLinksText();
            // The URL text goes into the href as typed, while the page name, which is null when no
            // edit copy exists, is passed through HtmlEncode.
            outMessage.SourceText = "<a href=\"" + LinkLocation + "\">" + HTMLText.HtmlEncode(LinkEdit?.Page?.Name) + "</a>";
            outMessage.Disposition = TextDisposition.HTML;
            Zone.Mediator.SendAll(this, outMessage);
            // Clearing the location closes the stored and edit state and, once commands are
            // requeried, disables this command.
            LinkLocation = string.Empty;
        }

        private bool CanAddTextLinks(object obj)
        {
            // Enabled only when the document allows updates and some URL text is present; the text
            // need not parse, so a link can be sent even though no lookup ran for it.
            if (!DocumentCapabilities.CanUpdate(LinkerDocument))
            {
                return false;
            }
            return (!string.IsNullOrEmpty(_strLinkURL));
        }

        #endregion

        #endregion

        #region "Stored Operation"

        /// <summary>
        /// Applies a finished document lookup. When the result is a different link by Equals, or no
        /// link, a new edit copy is built. When it is the same stored link, the existing edit copy
        /// keeps its identity and only gets the stored fields copied in.
        /// </summary>
        private void Stored_Open(FecthLinkEditResult fecthLinkEdit)
        {
            bool bNewLink = false;

            if (!Equals(LinkStored, fecthLinkEdit.Link) || (fecthLinkEdit.Link == null))
            {
                bNewLink = true;
            }
            LinkStored = fecthLinkEdit.Link;
            // The icon is only touched when a stored link exists; without one, IconImage keeps its
            // value so a later online icon can fill it.
            if (LinkStored != null)
            {
                if (fecthLinkEdit.Icon != null)
                {
                    IconImage = AsyncExchangeRead.OpenImage(fecthLinkEdit.Icon.Image);
                }
                else
                {
                    IconImage = null;
                }
            }
            if (bNewLink)
            {
                Editable_Open();
            }
            else
            {
                Stored_ToEditable();
            }
        }

        /// <summary>
        /// Copies the user-visible page and site fields from the stored link onto the edit copy,
        /// then lets UpdateOnline bring in its online data; nothing happens unless both links
        /// exist.
        /// </summary>
        private void Stored_ToEditable()
        {
            if ((LinkStored != null) && (LinkEdit != null))
            {
                _linkEdit.Page.Name = _linkStored.Page.Name;
                _linkEdit.Page.Description = _linkStored.Page.Description;
                _linkEdit.Page.Rating = _linkStored.Page.Rating;
                _linkEdit.Site.Description = _linkStored.Site.Description;
                _linkEdit.Site.Rating = _linkStored.Site.Rating;
                _linkEdit.UpdateOnline(_linkStored);
            }
        }

        /// <summary>
        /// Icon bytes are always dropped, but the stored link only when updateLink is true, so a
        /// restarted lookup can still compare its result against the previous one in Stored_Open.
        /// </summary>
        private void Stored_Close(bool updateLink)
        {
            if (updateLink)
            {
                LinkStored = null;
            }
            _abIcon = null;
        }

        #endregion
        #region "Editable Operation"

        /// <summary>
        /// The stored link is cloned rather than shared, so changes to the edit copy do not touch
        /// LinkStored directly.
        /// </summary>
        private void Editable_Open()
        {
            if (LinkStored != null)
            {
                LinkEdit = (LinkEdit)LinkStored.Clone();
            }
            else
            {
                LinkEdit = new LinkEdit(_linkUrlCurrent);
            }
        }

        private void Editable_Close()
        {
            LinkEdit = null;
            // A null icon makes the IconImage getter show the default resource image.
            IconImage = null;
        }

        #endregion

        #region "Fetch Link"

        /// <summary>
        /// Starts the document lookup, or, if one is already running, cancels it and sets
        /// _bReprocess. Example: typing two URLs quickly starts a lookup for the first, and the
        /// second assignment cancels it. When the cancelled tracker reports back it still matches
        /// _trackerFetchLink, so its handler runs and then restarts the lookup for the second URL.
        /// </summary>
        private void StartFecthLinkEdit(LinkURL linkUrl)
        {
            if (linkUrl != null)
            {
                if (_trackerFetchLink == null)
                {
                    _bReprocess = false;
                    Stored_Close(false);
                    _trackerFetchLink = LinkerDocument.AsyncRead.StartFecthLinkEdit(linkUrl, false, true, AsyncFecthLinkEditComplete);
                    RaisePropertyChanged("StoredLinkStatus");
                    RaisePropertyChanged("HasBackground");

                }
                else
                {
                    _trackerFetchLink.Cancel();
                    _bReprocess = true;
                }
            }
        }

        private void AsyncFecthLinkEditComplete(ITracker tracker)
        {
            // Called on whatever thread the tracker reports on; BeginInvoke queues the real
            // handling on the UI dispatcher so bound properties change on the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action<ITracker>)SyncFecthLinkEditComplete, tracker);
        }

        private void SyncFecthLinkEditComplete(ITracker tracker)
        {
            // A callback from a tracker that is no longer current is dropped.
            if (!ReferenceEquals(tracker, _trackerFetchLink)) return;
            // Cleared before the result is read so HasBackground and later Start calls see the job
            // as finished even if reading the result throws.
            _trackerFetchLink = null;
            try
            {
                FecthLinkEditResult xLoaded = null;

                xLoaded = tracker.Result as FecthLinkEditResult;
                if (xLoaded != null)
                {
                    Stored_Open(xLoaded);
                    // The online analysis runs only when the document has no such link and no
                    // restart is pending.
                    if (!_bReprocess && (xLoaded.Link == null))
                    {
                        StartFetchOnlineLink(_linkUrlCurrent);
                    }

                }
            }
            catch (Exception)
            {
            }
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            if (_bReprocess)
            {
                StartFecthLinkEdit(_linkUrlCurrent);
            }
            // Makes WPF re-evaluate CanAddTextLinks and other command states now that the job is
            // done.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
        #region "Online Link"

        /// <summary>
        /// Starts the online page analysis for the current URL, with the same cancel-and-flag rule
        /// as StartFecthLinkEdit.
        /// </summary>
        private void StartFetchOnlineLink(LinkURL linkUrl)
        {
            if (linkUrl != null)
            {
                if (_trackerFetchPage == null)
                {
                    ILinkerResourceService svcResource = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _bReprocess = false;
                    _trackerFetchPage = svcResource.AquisitionManager.FetchAnalysis(_linkUrlCurrent.URL, AsyncFetchOnlineLinkComplete);
                    RaisePropertyChanged("StoredLinkStatus");
                    RaisePropertyChanged("HasBackground");
                }
                else
                {
                    _trackerFetchPage.Cancel();
                    _bReprocess = true;
                }
            }
        }

        private void AsyncFetchOnlineLinkComplete(ITracker tracker)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action<ITracker>)SyncFetchOnlineLinkComplete, tracker);
        }

        private void SyncFetchOnlineLinkComplete(ITracker tracker)
        {
            if (!ReferenceEquals(tracker, _trackerFetchPage)) return;
            _trackerFetchPage = null;
            try
            {
                ResultAnalysisAquired xLoaded = null;

                xLoaded = tracker.Result as ResultAnalysisAquired;
                // Results are dropped if the edit copy was closed while the analysis ran.
                if ((xLoaded != null) && (_linkEdit != null))
                {
                    if (xLoaded.PageInfo != null)
                    {
                        LinkEditMapper.UpdateOnlineInformation(_linkEdit, xLoaded.PageInfo, true);
                        LinkEditMapper.UpdateOnlineLocation(_linkEdit, xLoaded.PageInfo.ResponseUrl, xLoaded.PageInfo.HeadDetected);
                        LinkEditMapper.SyncOfflineInformation(_linkEdit, false);
                        // The icon download follows only when nothing is shown yet, no restart is
                        // pending and the edit copy reports a possible icon.
                        if ((!_bReprocess) && (_bitmapIcon == null))
                        {
                            if (_linkEdit.HasPossibleIcon())
                            {
                                StartFetchOnlineIcon(_linkEdit.SiteOnline.IconPath);
                            }
                        }
                    }
                }
            }
            catch (InternetFetchException ex)
            {
                // Only Unknown and TimedOut failures are recorded: the page is marked Error with
                // the current check time, and the site is marked Error only if its status was
                // still Unknown. Other fetch failures leave the edit copy as it was.
                if ((ex.Result.Status == ResponseStatus.Unknown)
                    || (ex.Result.Status == ResponseStatus.TimedOut))
                {
                    if (_linkEdit != null)
                    {
                        _linkEdit.EnsureOnline();
                        _linkEdit.PageOnline.OnlineStatus = Storage.Contract.Constant.OnlineState.Error;
                        _linkEdit.PageOnline.DateLastCheck = DateTime.Now;
                        if (_linkEdit.SiteOnline.OnlineStatus == Storage.Contract.Constant.OnlineState.Unknown)
                        {
                            _linkEdit.SiteOnline.OnlineStatus = Storage.Contract.Constant.OnlineState.Error;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            // A pending restart goes back to the document lookup, not to this analysis.
            if (_bReprocess)
            {
                StartFecthLinkEdit(_linkUrlCurrent);
            }
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        #region "Online Icon"

        /// <summary>
        /// Starts the icon download with the same cancel-and-flag rule; an empty path starts
        /// nothing.
        /// </summary>
        private void StartFetchOnlineIcon(string strIconUrl)
        {
            if (!string.IsNullOrEmpty(strIconUrl))
            {
                if (_trackerFetchOnlineIcon == null)
                {
                    ILinkerResourceService svcResource = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
                    _bReprocess = false;
                    _trackerFetchOnlineIcon = svcResource.AquisitionManager.FetchImage(strIconUrl, AsyncFetchOnlineIconComplete);
                    RaisePropertyChanged("StoredLinkStatus");
                    RaisePropertyChanged("HasBackground");
                }
                else
                {
                    _trackerFetchOnlineIcon.Cancel();
                    _bReprocess = true;
                }
            }
        }

        private void AsyncFetchOnlineIconComplete(ITracker tracker)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action<ITracker>)SyncFetchOnlineIconComplete, tracker);
        }

        private void SyncFetchOnlineIconComplete(ITracker tracker)
        {
            if (!ReferenceEquals(tracker, _trackerFetchOnlineIcon)) return;
            _trackerFetchOnlineIcon = null;
            try
            {
                ResultImageAquired xLoaded = null;

                xLoaded = tracker.Result as ResultImageAquired;
                if (xLoaded != null)
                {
                    _abIcon = xLoaded.Image;
                    // A result without image bytes leaves the shown icon and the site's icon
                    // status unchanged.
                    if (_abIcon != null)
                    {
                        IconImage = AsyncExchangeRead.OpenImage(_abIcon);
                        _linkEdit.EnsureOnline();
                        _linkEdit.SiteOnline.IconStatus = Storage.Contract.Constant.IconOnlineState.OnlineSucceeded;
                        // The icon path is replaced by the URL the result reports as the response.
                        _linkEdit.SiteOnline.IconPath = xLoaded.ResponseURL;
                    }
                }
            }
            catch (InternetFetchException ex)
            {
                // Unknown and TimedOut failures clear the site's icon status and path; every
                // failure clears the icon bytes so the default image shows.
                if ((_linkEdit != null) && ((ex.Result.Status == ResponseStatus.Unknown)
                    || (ex.Result.Status == ResponseStatus.TimedOut)))
                {
                    _linkEdit.EnsureOnline();
                    _linkEdit.SiteOnline.IconStatus = Storage.Contract.Constant.IconOnlineState.None;
                    _linkEdit.SiteOnline.IconPath = null;
                }
                _abIcon = null;
                IconImage = null;
            }
            catch (Exception)
            {
                _abIcon = null;
                IconImage = null;
            }
            RaisePropertyChanged("StoredLinkStatus");
            RaisePropertyChanged("HasBackground");
            if (_bReprocess)
            {
                StartFecthLinkEdit(_linkUrlCurrent);
            }
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion
    }
}
