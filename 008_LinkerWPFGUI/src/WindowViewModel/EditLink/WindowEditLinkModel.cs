/*
 * Drives the window for editing one stored link, keeping a stored snapshot and an editable copy
 * side by side and tracking which fields differ. Setting EditSource and then LinkLocation parses
 * the URL and starts a background read of the stored link; when nothing is stored, that read is
 * followed by an online page analysis and then an icon download. Each background completion is
 * moved onto the WPF dispatcher, checked against the current tracker, and applied. A bit set of
 * edit flags is recomputed after every change and decides whether saving is allowed, whether the
 * location can be edited, and whether closing asks for confirmation. A 150 ms timer polls storage
 * for outside changes while a stored link is loaded and reloads when the change ID moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Linker.Engine.AsyncOperation.OnlineAquisition.Result;
using Linker.Engine.Navigation;
using Linker.Engine.Mapper;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Common.EventArgs;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Error;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;


using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Model;
using Linker.Storage.Contract.Interface.Storage.ListView;

using WelmeLio.Core.WEB.Extensions;

using Linker.Engine.Helper;
using Linker.WPFGUI.ComponentViewModel;
using Linker.WPFGUI.Constant;
using Linker.WPFGUI.Messages;
using Linker.WPFGUI.Model.DataBind;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Shared;
using Linker.WPFGUI.WindowViewModel.EditLink.Params;

namespace Linker.WPFGUI.WindowViewModel.EditLink
{
  /// <summary>
  /// View model behind the edit-link window. State changes run on the UI thread, because the
  /// background callbacks are passed through the dispatcher before they touch any field.
  /// </summary>
  public class WindowEditLinkModel : LinkerWindowViewModel
  {
    /// <summary>
    /// One bit per editable part of the link, combined in _editCheckDiffs to record which parts
    /// differ from storage. Bit value 1 is not used.
    /// </summary>
    [Flags]
    private enum EditCheck
    {
      None              = 0,
      Title             = 2,
      PageDescription   = 4,
      PageRating        = 8,
      SiteDescription   = 16,
      SiteRating        = 32,
      Icon              = 64,
      PageOnlineLastCheck = 128,
      Note              = 256,
      Folders           = 512,
      Tags              = 1024,
      /// <summary>
      /// Equals the OR of every flag from Title to Tags: 2+4+8+16+32+64+128+256+512+1024 = 2046 =
      /// 0x7fe.
      /// </summary>
      All               = 0x7fe,
    }

    /// <summary>
    /// Folder paths and tag names as they were loaded from storage. They serve as the baseline for
    /// the Folders and Tags set comparisons and are cleared by Stored_Close.
    /// </summary>
    private readonly SyncableSorted<string>   _listFoldersStored    = new SyncableSorted<string>();
    private readonly SyncableSorted<string>   _listTagsStored       = new SyncableSorted<string>();

    /// <summary>
    /// Working folder and tag lists the user edits through the selectors. EditSource hands these
    /// same instances to FolderSelectMultiParams and TagSelectParams, so selector changes raise
    /// their CollectionChanged events here.
    /// </summary>
    private readonly SyncableSorted<string>   _listFolders          = new SyncableSorted<string>(); 
    private readonly SyncableSorted<string>   _listTags             = new SyncableSorted<string>(); 

    private EditLinkParams  _linkEditSource     = null;

    private ILinkStorage        _linkEditStorage    = null;

    private ContextLocation     _contextLocation    = null;

    private LinkURL             _linkUrlCurrent     = null;
    private string              _strLinkURL         = null;

    private LinkEdit            _linkStored         = null;
    private List<OnlineMeta>    _linkMetaStored     = null;
    private PageNote            _pageNoteStored     = null;

    private LinkEdit            _linkEdit           = null;
    private string              _strLinkNote        = null;

    /// <summary>
    /// Bits set where the editable copy differs from storage. When it is None, saving is disabled
    /// (unless the URL changed), location editing is allowed and closing asks no question.
    /// </summary>
    private EditCheck           _editCheckDiffs     = EditCheck.None;

    /// <summary>
    /// Icon bytes downloaded online but not yet saved. When it is non-null the Icon flag is raised,
    /// and Editable_Save writes it to icon storage and then clears it.
    /// </summary>
    private byte []             _abIcon             = null;

    private readonly FolderSelectMultiModel   _folderSelectMulti      = null;
    private readonly TagSelectModel           _tagSelect              = null;

    private RelayCommand      _cmdOpenLink              = null;
    private RelayCommand      _relayCmdOnlineRefresh    = null;
    private RelayCommand      _relayCmdOnlineUseTitle   = null;
    private RelayCommand      _relayCmdOnlineUseDesc    = null;
    private RelayCommand      _relayCmdSave             = null;

    /// <summary>
    /// Polls for outside changes to the stored link. It only ticks while LinkStored is non-null,
    /// because that setter attaches the handler and enables the timer.
    /// </summary>
    private readonly DispatcherTimer    _timerUpdate        = null;

    /// <summary>
    /// Change ID of the stored link as last seen by this window. It is null when there is no stored
    /// link, and then the timer tick does nothing.
    /// </summary>
    private long?                       _lngLastChange      = null;

    /// <summary>
    /// One tracker per background job. Each field is non-null only while its job is running, and
    /// HasBackground, StoredLinkStatus and the refresh command's can-execute all read these fields.
    /// </summary>
    private ITracker              _trackerFetchLink       = null;
    private ITracker              _trackerFetchPage       = null;
    private ITracker              _trackerFetchOnlineIcon = null;

    /// <summary>
    /// A single flag shared by all three jobs. When a Start method is called while its job is still
    /// running, the job is cancelled and this is set; the completion handler then restarts the
    /// stored-link fetch for the current URL.
    /// </summary>
    private bool                  _bReprocess             = false;

    private List<BrowserSourceAction>           _browsersAvailable      = null;
    private System.Windows.Media.ImageSource    _bitmapIcon             = null;

    /// <summary>
    /// Set while Editable_Open or Editable_Close fill or clear the working lists, so the collection
    /// handlers do not raise Folders or Tags flags from their own loading.
    /// </summary>
    private bool                  _bLoading               = false;

    /// <summary>
    /// Builds the selector models and a 150 ms timer but leaves the timer disabled; LinkStored
    /// turns it on once a stored link arrives.
    /// </summary>
    public WindowEditLinkModel()
    {
      _folderSelectMulti            = new FolderSelectMultiModel();
      _tagSelect                    = new TagSelectModel();

      _timerUpdate                  = new DispatcherTimer();
      _timerUpdate.Interval         = TimeSpan.FromMilliseconds(150);
    }

    /// <summary>
    /// Clearing EditSource detaches the list handlers and selector parameters, and then sets
    /// LinkLocation to an empty string, which closes any loaded stored and editable state.
    /// </summary>
    protected override void DisposeObject()
    {
      EditSource = null;
      base.DisposeObject();
    }

    /// <summary>
    /// Setting this is the entry point. It unhooks the old source, hooks the new one, and then
    /// routes the source's URL through LinkLocation, which starts loading.
    /// </summary>
    public EditLinkParams EditSource
    {
      get
      {
        return _linkEditSource;
      }
      set
      {
        if (!Object.Equals(_linkEditSource, value))
        {
          string strLinkURL = String.Empty;

          _contextLocation = null;

          // Detach from the previous source before replacing it, so its selectors and handlers no
          // longer feed the shared lists.
          if (_linkEditSource != null)
          {
            _folderSelectMulti.Parameters = null;
            _tagSelect.Parameters = null;

            _listFolders.CollectionChanged    -= _listFolders_CollectionChanged;
            _listTags.CollectionChanged       -= _listTags_CollectionChanged;
          }

          _linkEditSource = value;
          if (_linkEditSource != null)
          {
            // The context location gives the selectors their folder and tag storage and is reused
            // by Editable_Save for the location update.
            _contextLocation = new ContextLocation(_linkEditSource.Document.LinkerStorage);

            strLinkURL = _linkEditSource.LinkLocation;

            _listFolders.CollectionChanged    += _listFolders_CollectionChanged;
            _listTags.CollectionChanged       += _listTags_CollectionChanged;

            _folderSelectMulti.Parameters = new FolderSelectMultiParams(_linkEditSource.Document, _contextLocation.FolderStorage, _listFolders, true);
            _tagSelect.Parameters = new TagSelectParams(_linkEditSource.Document, _contextLocation.TagStorage, _listTags, true);
          }

          // A null source leaves strLinkURL empty, so the current link is closed and no fetch
          // starts.
          LinkLocation = strLinkURL;
        }
      }
    }

    /// <summary>
    /// Changing the text discards the loaded link state and reloads for the new URL. Text that
    /// LinkURL.TryParse rejects leaves _linkUrlCurrent null and nothing is fetched.
    /// </summary>
    public string LinkLocation
    {
      get
      {
        return _strLinkURL;
      }
      set
      {
        if (!Object.Equals(_strLinkURL, value))
        {
          // Both the stored snapshot (including LinkStored itself) and the editable copy are torn
          // down before the new URL is parsed, so no state from the previous URL remains.
          if (_linkUrlCurrent != null)
          {
            Stored_Close(true);
            Editable_Close();

            _strLinkURL = String.Empty;
            _linkUrlCurrent = null;
          }

          _strLinkURL = value;
          _linkUrlCurrent = LinkURL.TryParse(value);

          if (_linkUrlCurrent != null)
          {
            StartFecthLinkEdit(_linkUrlCurrent);
          }
          else
          {
            // With no parsable URL no fetch will run, so the flags are recomputed here directly;
            // with no editable link Link_UpdateDiffs resets them to None.
            Link_UpdateDiffs();
            LinkExtras_UpdateDiffs();
          }

          RaisePropertyChanged(nameof(LinkLocation));
        }
      }
    }

    /// <summary>
    /// The location can be edited when there is no source, when the link is new, when nothing has
    /// been edited, or when nothing is stored. Otherwise an edited stored link would lose its
    /// changes on reload.
    /// </summary>
    public bool CanEditLocation
    {
      get
      {
        if (_linkEditSource == null)
          return true;

        return
            _linkEditSource.IsNew() ||
            _editCheckDiffs == EditCheck.None ||
            !HaveStoredLink;
      }
    }

    /// <summary>
    /// Stored snapshot. The setter ties the polling timer's lifetime to this value.
    /// </summary>
    public LinkEdit LinkStored
    {
      get { return _linkStored; }
      private set 
      {
        if (_linkStored != value)
        {
          if (_linkStored != null)
          {
            _timerUpdate.IsEnabled = false;
            _timerUpdate.Tick -= _timerUpdate_Tick;
          }

          _linkStored = value;

          if (_linkStored != null)
          {
            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.IsEnabled = true;
          }

          RaisePropertyChanged();
          RaisePropertyChanged(nameof(HaveStoredLink));
        }
      }
    }

    public bool HaveStoredLink
    {
      get { return (_linkStored != null); }
    }

    public bool HaveEditLink
    {
      get { return (_linkEdit != null); }
    }

    /// <summary>
    /// True while any of the three background jobs is running.
    /// </summary>
    public bool HasBackground
    {
      get
      {
        if (
          _trackerFetchLink != null ||
          _trackerFetchPage != null ||
          _trackerFetchOnlineIcon != null
          )
        {
          return true;
        }

        return false;
      }
    }
    /// <summary>
    /// Priority runs Checking (any job running), then LocalData (a stored link exists), then
    /// Internet (nothing stored but the online page status is Online), then None.
    /// </summary>
    public StoredStatus StoredLinkStatus
    {
      get
      {
        if (HasBackground)
          return StoredStatus.Checking;

        if (HaveStoredLink)
        {
          return StoredStatus.LocalData;
        }
        else
        {
          if (_linkEdit?.PageOnline?.OnlineStatus == OnlineState.Online)
            return StoredStatus.Internet;

          return StoredStatus.None;
        }
      }
    }

    /// <summary>
    /// Online metadata, set from the stored read or from a fresh page analysis. It is written by
    /// Editable_Save whenever it is non-null.
    /// </summary>
    public List<OnlineMeta> Meta
    {
      get
      {
        return _linkMetaStored;
      }
      private set
      {
        if (
            !Object.Equals(_linkMetaStored, value) ||
            (_linkMetaStored != value)
            )
        {
          _linkMetaStored = value;
          RaisePropertyChanged();
        }
      }
    }

    /// <summary>
    /// Editable copy shown in the window. The setter moves the Page and Site PropertyChanged
    /// subscriptions to the new value, so any field edit triggers Link_UpdateDiffs.
    /// </summary>
    public LinkEdit LinkEdit
    {
      get
      {
        return _linkEdit;
      }
      private set
      {
        if ( _linkEdit != value )
        {
          if ( _linkEdit != null )
          {
            _linkEdit.Page.PropertyChanged           -= LinkEdit_PropertyChanged;
            _linkEdit.Site.PropertyChanged           -= LinkEdit_PropertyChanged;
          }

          _linkEdit = value;

          if ( _linkEdit != null )
          {
            _linkEdit.Page.PropertyChanged           += LinkEdit_PropertyChanged;
            _linkEdit.Site.PropertyChanged           += LinkEdit_PropertyChanged;
          }

          RaisePropertyChanged();
          RaisePropertyChanged(nameof(HaveEditLink));
        }
      }
    }

    /// <summary>
    /// Falls back to the application resource "imageEarthLink" when no icon bitmap is loaded, so
    /// the binding always gets an image.
    /// </summary>
    public System.Windows.Media.ImageSource IconImage
    {
      get
      {
        if (_bitmapIcon == null)
        {
          return (System.Windows.Media.ImageSource)Application.Current.FindResource("imageEarthLink");
        }

        return _bitmapIcon;
      }
      private set
      {
        this.SetAndNotify(ref _bitmapIcon, value);
      }
    }

    public TagSelectModel TagSelect
    {
      get
      {
        return _tagSelect;
      }
    }

    public FolderSelectMultiModel FolderSelectMulti
    {
      get
      {
        return _folderSelectMulti;
      }
    }

    /// <summary>
    /// Note text being edited. Each real change re-evaluates the Note flag against the stored note.
    /// </summary>
    public string LinkNote
    {
      get
      {
        return _strLinkNote;
      }
      set
      {
        if (this.SetAndNotify(ref _strLinkNote, value))
        {
          // The stored note is normalised to an empty string when it is missing, and the
          // comparison is ordinal; for example, stored "x" and edited "x" clear the flag.
          string strCurrentNote = String.IsNullOrEmpty(_pageNoteStored?.Note) ? string.Empty : _pageNoteStored.Note;
          EditCheckFlagIf(
              EditCheck.Note,
              () => String.CompareOrdinal(_strLinkNote, strCurrentNote) != 0
              );

          RaisePropertyChanged(nameof(CanEditLocation));
        }
      }
    }

    /// <summary>
    /// Built once, on first read. Each installed browser becomes an action that calls
    /// ActionLinkOpen and CanLinkOpen with that browser's entry.
    /// </summary>
    public List<BrowserSourceAction> BrowsersAvailable
    {
      get
      {
        if (_browsersAvailable == null)
        {
          ILinkerResourceService resService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
          _browsersAvailable = resService.InstalledBrowsers
              .Select(brw => new BrowserSourceAction(brw, ActionLinkOpen, CanLinkOpen))
              .ToList();
        }

        return _browsersAvailable;
      }
    }

    /// <summary>
    /// Opened on first use from the current source's document and then cached. It requires
    /// _linkEditSource to be set.
    /// </summary>
    private ILinkStorage LinkEditStorage
    {
      get
      {
        if (_linkEditStorage == null)
        {
          _linkEditStorage = _linkEditSource.Document.OpenLinkStorage();
        }

        return _linkEditStorage;
      }
    }

    /// <summary>
    /// Window completion hook. "Save" saves and clears the edit flags; any other parameter returns
    /// false.
    /// </summary>
    public bool? CompleteOperation(string parameter)
    {
      if (parameter == "Save")
      {
        Editable_Save(true);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Only "Save" is gated, using the same test as the save command; every other operation is
    /// allowed.
    /// </summary>
    public bool CanCompleteOperation(string parameter)
    {
      if ( parameter == "Save" )
      {
        return ActionCanSave(null);
      }

      return true;
    }

    /// <summary>
    /// Asks whether to save when any edit flag is set. Proceeding saves before closing; declining
    /// closes without saving; cancelling keeps the window open.
    /// </summary>
    public bool ConfirmClose()
    {
      bool bCanClose = true;

      if (_editCheckDiffs != EditCheck.None)
      {
        MsgActionConfirmSingle msgConfirm = new MsgActionConfirmSingle();

        msgConfirm.Name = "Confirm Close";
        msgConfirm.Message = "The current Link has changed - would you like to save it?";

        msgConfirm.ShowCancel = true;

        ZoneApplication.Current.Mediator.SendOne(this, msgConfirm);

        if (msgConfirm.Proceed)
        {
          bCanClose = Editable_Save(true);
        }
        else
        {
          bCanClose = !msgConfirm.Cancelled;
        }
      }

      return bCanClose;
    }

    public RelayCommand CommandOpenLink
    {
      get
      {
        if (_cmdOpenLink == null)
        {
          
            _cmdOpenLink = new RelayCommand(ActionOpenLink);
          
        }

        return _cmdOpenLink;
      }
    }

    /// <summary>
    /// Refresh command. The parameter "L" re-analyses the page and "I" re-downloads the icon.
    /// </summary>
    public RelayCommand CommandOnlineRefresh
    {
      get
      {
        if (_relayCmdOnlineRefresh == null)
        {
          
            _relayCmdOnlineRefresh = new RelayCommand(ActionOnlineRefresh, ActionCanOnlineRefresh);
          
        }

        return _relayCmdOnlineRefresh;
      }
    }

    public RelayCommand CommandOnlineUseTitle
    {
      get
      {
        if (_relayCmdOnlineUseTitle == null)
        {
          
            _relayCmdOnlineUseTitle = new RelayCommand(ActionOnlineUseTitle, ActionCanOnlineUseTitle);
          
        }

        return _relayCmdOnlineUseTitle;
      }
    }

    public RelayCommand CommandOnlineUseDesc
    {
      get
      {
        if (_relayCmdOnlineUseDesc == null)
        {
          
            _relayCmdOnlineUseDesc = new RelayCommand(ActionOnlineUseDesc, ActionCanOnlineUseDesc);
          
        }

        return _relayCmdOnlineUseDesc;
      }
    }


    public RelayCommand CommandSave
    {
      get
      {
        if (_relayCmdSave == null)
        {
          
            _relayCmdSave = new RelayCommand(ActionSave, ActionCanSave);
          
        }

        return _relayCmdSave;
      }
    }

    /// <summary>
    /// The command parameter is the URL to open, and an empty parameter is ignored. The message is
    /// sent up through the zone without naming a browser.
    /// </summary>
    private void ActionOpenLink(object objParams)
    {
      string strLinkURL = objParams as string;

      if (String.IsNullOrEmpty(strLinkURL))
        return;

      this.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strLinkURL));
    }

    private void ActionOnlineRefresh(object objParams)
    {
      string strTarget = objParams as string;
      if (String.IsNullOrEmpty(strTarget))
        return;

      switch (strTarget)
      {
        case "L":
          if (_linkUrlCurrent != null)
          {
            StartFetchOnlineLink(_linkUrlCurrent);
          }

          break;
        case "I":
          // HasOnline is checked first so SiteOnline can be read safely for the icon path.
          if (_linkEdit != null && _linkEdit.HasOnline())
          {
            StartFetchOnlineIcon(_linkEdit.SiteOnline.IconPath);
          }

          break;
      }
    }

    private bool ActionCanOnlineRefresh(object objParams)
    {
      string strTarget = objParams as string;
      if (String.IsNullOrEmpty(strTarget))
        return false;

      // Each target is disabled while its own job runs. The icon refresh also needs an online site
      // entry with a non-empty icon path.
      switch (strTarget)
      {
        case "L":
          if (_trackerFetchPage != null)
            return false;

          return (_linkUrlCurrent != null);

        case "I":
          if (_trackerFetchOnlineIcon != null)
            return false;

          if (_linkEdit == null)
            return false;

          if (!_linkEdit.HasOnline())
            return false;

          if (String.IsNullOrEmpty(_linkEdit.SiteOnline.IconPath))
            return false;

          return true;
      }

      return false;
    }

    /// <summary>
    /// Copies the online page name into the editable title. The Page PropertyChanged handler then
    /// recomputes the Title flag.
    /// </summary>
    private void ActionOnlineUseTitle(object obj)
    {
      if (_linkEdit == null)
        return;

      if (!_linkEdit.HasOnline())
        return;

      _linkEdit.Page.Name = _linkEdit.PageOnline.Name;
    }

    private bool ActionCanOnlineUseTitle(object obj)
    {
      if (_linkEdit == null)
        return false;

      if ( !_linkEdit.HasOnline() )
        return false;

      if ( String.IsNullOrEmpty(_linkEdit.PageOnline.Name) )
        return false;

      return true;
    }

    private void ActionOnlineUseDesc(object obj)
    {
      if (_linkEdit == null)
        return;

      if (!_linkEdit.HasOnline())
        return;

      // Copies the online site name into the site description and the online page description into
      // the page description.
      _linkEdit.Site.Description = _linkEdit.SiteOnline.Name;
      _linkEdit.Page.Description = _linkEdit.PageOnline.Description;
    }

    private bool ActionCanOnlineUseDesc(object obj)
    {
      if (_linkEdit == null)
        return false;

      if (!_linkEdit.HasOnline())
        return false;

      if (String.IsNullOrEmpty(_linkEdit.PageOnline.Description ))
        return false;

      return true;
    }

    /// <summary>
    /// Saves without clearing the edit flags, and then re-reads the link from storage so the window
    /// shows what was saved.
    /// </summary>
    private void ActionSave(object objParam)
    {
      Editable_Save(false);

      StartFecthLinkEdit(_linkUrlCurrent);
    }

    /// <summary>
    /// Enabled when the URL parsed and either some field differs or the source reports that its
    /// link URL differs from the stored one.
    /// </summary>
    private bool ActionCanSave(object objParam)
    {
      if (_linkUrlCurrent == null)
        return false;

      if (
          _editCheckDiffs == EditCheck.None &&
          !_linkEditSource.HasLinkURLChanged(_linkStored)
          )
      {
        return false;
      }

      return true;
    }

    private bool CanLinkOpen(BrowserEntry browserEntry, object objParams)
    {
      string strURL = objParams as string;

      if ( string.IsNullOrEmpty(strURL) )
        return false;

      return true;
    }

    /// <summary>
    /// Opens the URL passed as the command parameter in the chosen browser, identified by its
    /// entry's identity.
    /// </summary>
    private void ActionLinkOpen(BrowserEntry browserEntry, object objParams)
    {
      string strURL = objParams as string;

      if (String.IsNullOrEmpty(strURL))
        return;

      this.Zone.SendOneBubble(this, new MsgOpenBrowserLinks(strURL, browserEntry.Identity));
    }

    /// <summary>
    /// Runs every 150 ms while a stored link is loaded. When the storage change ID differs from the
    /// last one seen, the stored link changed elsewhere, so it is fetched again.
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      if (
        _linkUrlCurrent != null &&
        _lngLastChange != null
        )
      {
        long? lngCurrent = LinkEditStorage.FetchLastChangeID(_linkUrlCurrent);

        if (_lngLastChange != lngCurrent)
        {
          // Recorded before the fetch so the same change does not trigger another reload on the
          // next tick.
          _lngLastChange = lngCurrent;
          StartFecthLinkEdit(_linkUrlCurrent);
        }
      }
    }

    private void LinkEdit_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      Link_UpdateDiffs();
    }

    /// <summary>
    /// Raises or clears the Folders flag by comparing the working list with the stored list as
    /// sets, so order does not matter.
    /// </summary>
    private void _listFolders_CollectionChanged(IObservableCollectionIndexed<string> sender, CollectionChangeEventIndexedEventArgs<string> args)
    {
      if (_bLoading)
        return;

      EditCheckFlagIf(
          EditCheck.Folders,
          () => !_listFoldersStored.SetEquals(_listFolders)
          );

      RaisePropertyChanged(nameof(CanEditLocation));
    }

    private void _listTags_CollectionChanged(IObservableCollectionIndexed<string> sender, CollectionChangeEventIndexedEventArgs<string> args)
    {
      if (_bLoading)
        return;

      EditCheckFlagIf(
          EditCheck.Tags,
          () => !_listTagsStored.SetEquals(_listTags)
          );

      RaisePropertyChanged(nameof(CanEditLocation));
    }

    /// <summary>
    /// Applies a finished stored-link read. If a different or null link arrived, the editable copy
    /// is rebuilt from it; if the same object arrived, only folders and tags are merged into the
    /// existing copy, which keeps the user's field edits.
    /// </summary>
    private void Stored_Open(Linker.Engine.Actions.Read.FecthLinkEditResult fecthLinkEdit)
    {
      bool bReferenceChanged = false;

      if (!Object.Equals(LinkStored, fecthLinkEdit.Link) || fecthLinkEdit.Link == null)
      {
        bReferenceChanged = true;
      }

      LinkStored = fecthLinkEdit.Link;

      // The baseline data and the change ID are only loaded when storage returned a link;
      // otherwise the Stored_Close that ran before the fetch leaves them empty.
      if (LinkStored != null)
      {
        Meta = fecthLinkEdit.Meta;

        _pageNoteStored = fecthLinkEdit.PageNote;

        _listFoldersStored.Add(fecthLinkEdit.ListFolders);
        _listTagsStored.Add(fecthLinkEdit.ListTags);

        if (fecthLinkEdit.Icon != null)
        {
          IconImage = AsyncExchangeRead.OpenImage(fecthLinkEdit.Icon.Image);
        }
        else
        {
          IconImage = null;
        }

        _lngLastChange = LinkEditStorage.FetchLastChangeID(LinkStored);
      }

      if (bReferenceChanged)
      {
        Editable_Open();
      }
      else
      {
        Stored_ToEditable(true);
      }

      // Both flag groups are recomputed after the editable copy is in place, because they compare
      // it with the new baseline.
      Link_UpdateDiffs();
      LinkExtras_UpdateDiffs();
    }

    /// <summary>
    /// Copies stored values into the editable copy, but only for fields whose flag is clear, so
    /// edited fields are left as the user set them. Folders and tags are always merged.
    /// </summary>
    private void Stored_ToEditable(bool foldersOnly)
    {
      if (
        LinkStored != null &&
        LinkEdit != null
        )
      {
        if (!foldersOnly)
        {
          DoIfNotSet( EditCheck.Title, () => _linkEdit.Page.Name = _linkStored.Page.Name );

          DoIfNotSet( EditCheck.PageDescription, () => _linkEdit.Page.Description = _linkStored.Page.Description );
          DoIfNotSet( EditCheck.PageRating, () => _linkEdit.Page.Rating = _linkStored.Page.Rating );

          DoIfNotSet( EditCheck.SiteDescription, () => _linkEdit.Site.Description = _linkStored.Site.Description );
          DoIfNotSet( EditCheck.SiteRating, () => _linkEdit.Site.Rating = _linkStored.Site.Rating );

          DoIfNotSet( EditCheck.PageOnlineLastCheck, () => _linkEdit.UpdateOnline(_linkStored) );
        }

        _listFolders.Add(_listFoldersStored);
        _listTags.Add(_listTagsStored);

        _folderSelectMulti.RefreshSelected();
        _tagSelect.RefreshSelected();
      }
    }

    /// <summary>
    /// Clears the baseline data. Passing false keeps LinkStored (and so the timer) while a reload
    /// is in flight.
    /// </summary>
    private void Stored_Close(bool updateLink)
    {
      if (updateLink)
      {
        LinkStored = null;
      }

      Meta = null;
      _pageNoteStored = null;

      _listFoldersStored.Clear();
      _listTagsStored.Clear();

      _abIcon = null;

      _lngLastChange = null;
    }

    /// <summary>
    /// Builds the editable copy: a clone of the stored link plus its folders and tags, or a fresh
    /// LinkEdit for the current URL when nothing is stored. The note is then copied from the stored
    /// note.
    /// </summary>
    private void Editable_Open()
    {
      _bLoading = true;

      if (LinkStored != null)
      {
        LinkEdit = LinkStored.Clone() as LinkEdit;

        _listFolders.Add(_listFoldersStored);
        _listTags.Add(_listTagsStored);

        _folderSelectMulti.RefreshSelected();
        _tagSelect.RefreshSelected();
      }
      else
      {
        LinkEdit = new LinkEdit(_linkUrlCurrent);
      }

      if (_pageNoteStored != null)
      {
        LinkNote = _pageNoteStored.Note;
      }
      else
      {
        LinkNote = null;
      }

      _bLoading = false;
    }

    /// <summary>
    /// Writes the editable link and its extras to storage, moves it to the new URL when that
    /// changed, notifies the source and asks views to refresh links. When closeingEdit is true the
    /// edit flags are cleared. It returns true.
    /// </summary>
    private bool Editable_Save(bool closeingEdit)
    {
      List<LinkURL> listPostDBChange = new List<LinkURL>();

      LinkEditStorage.SaveLink(_linkEdit);

      // The change ID is refreshed right after saving so the timer does not take this window's own
      // write for an outside change.
      _lngLastChange = LinkEditStorage.FetchLastChangeID(_linkUrlCurrent);

      if (_strLinkNote != null)
      {
        LinkEditStorage.UpdateNote(_linkEdit, _strLinkNote);
      }

      if (_linkMetaStored != null)
      {
        LinkEditStorage.AddMeta(_linkEdit, _linkMetaStored);
      }

      // The icon is written only when there are both an icon path and downloaded bytes; the bytes
      // are then dropped so they are not written twice.
      if (!String.IsNullOrEmpty(_linkEdit?.SiteOnline?.IconPath) && _abIcon != null)
      {
        Linker.Engine.Document.LinkerDocument storageTreeDoc = _linkEditSource.Document;
        var iconExchange = storageTreeDoc.OpenIconStorage();

        iconExchange.UpdateIcon(_linkEdit.SiteOnline.IconPath, _abIcon);
        _abIcon = null;
      }

      // Folder paths and tag names are applied through a link context and then committed by
      // UpdateLocations.
      var context = new ContextLink(_contextLocation, _linkEdit);
      context.SetFolderPaths(_listFolders, true);
      context.SetTagNames(_listTags, true);

      context.UpdateLocations();

      // When the URL changed, the old entry is deleted (unless the source is new) and the edited
      // one is added. Both URLs go into the change notification.
      if (_linkEditSource.HasLinkURLChanged(_linkEdit))
      {
        var folderEditTree = _linkEditSource.Location.CreateUpdateStorage();

        if (!_linkEditSource.IsNew())
        {
          folderEditTree.DeleteLink(_linkEditSource.Link);
          listPostDBChange.Add(new LinkURL(_linkEditSource.Link));
        }

        folderEditTree.AddLink(_linkEdit);
        _linkEditSource.UpdateLinkURL(_linkEdit);
      }

      listPostDBChange.Add(new LinkURL(_linkEdit));

      _linkEditSource.NotifyLinkChanged(listPostDBChange.ToArray());

      if (closeingEdit)
      {
        _editCheckDiffs = EditCheck.None;
      }

      this.Zone.SendAllBubble(this, new MsgRefreshView(Linker.Engine.Constant.DisplayElements.Links));

      return true;
    }

    /// <summary>
    /// Clears the editable copy, working lists, note and icon with _bLoading set, so the list
    /// handlers do not raise flags during the reset.
    /// </summary>
    private void Editable_Close()
    {
      _bLoading = true;

      LinkEdit = null;

      _listFolders.Clear();
      _listTags.Clear();

      LinkNote = null;

      IconImage = null;

      _bLoading = false;
    }

    /// <summary>
    /// Recomputes the field flags by comparing the editable copy with the stored link. Without a
    /// stored link every flag is raised (All); without an editable copy all flags are cleared.
    /// </summary>
    private void Link_UpdateDiffs()
    {
      if ( _linkEdit != null )
      {
        if (_linkStored != null)
        {
          EditCheckDiff(
              EditCheck.Title,
              _linkEdit,
              _linkStored,
              link => link.Page.Name,
              (l, r) => string.Equals(l, r, StringComparison.CurrentCulture)
              );

          EditCheckDiff(
              EditCheck.PageDescription,
              _linkEdit,
              _linkStored,
              link => link.Page.Description,
              (l, r) => string.Equals(l, r, StringComparison.CurrentCulture)
              );

          EditCheckDiff(
              EditCheck.PageRating,
              _linkEdit,
              _linkStored,
              link => link.Page.Rating,
              (l, r) => l == r
              );

          EditCheckDiff(
              EditCheck.SiteDescription,
              _linkEdit,
              _linkStored,
              link => link.Site.Description,
              (l, r) => string.Equals(l, r, StringComparison.CurrentCulture)
              );

          EditCheckDiff(
              EditCheck.SiteRating,
              _linkEdit,
              _linkStored,
              link => link.Site.Rating,
              (l, r) => l == r
              );

          // Last check dates match when both are missing or both are present and equal; one
          // missing and one present counts as a difference.
          EditCheckDiff(
              EditCheck.PageOnlineLastCheck,
              _linkEdit,
              _linkStored,
              link => link.PageOnline?.DateLastCheck,
              (l, r) =>
              {
                if (l.HasValue != r.HasValue)
                  return false;

                if (!l.HasValue)
                  return true;

                return (l.Value == r.Value);
              }
          );
        }
        else
        {
          _editCheckDiffs = EditCheck.All;
        }
      }
      else
      {
        _editCheckDiffs = EditCheck.None;
      }

      RaisePropertyChanged(nameof(CanEditLocation));
    }

    /// <summary>
    /// Recomputes the icon, note, folder and tag flags. The note counts as changed only when a
    /// stored note exists. With no stored link all four are raised; with no editable copy the flags
    /// are left as they are.
    /// </summary>
    private void LinkExtras_UpdateDiffs()
    {
      if (_linkEdit != null)
      {
        if (_linkStored != null)
        {
          EditCheckFlagIf(
              EditCheck.Icon,
              () => _abIcon != null);

          EditCheckFlagIf(
              EditCheck.Note,
              () => _pageNoteStored != null &&
                      String.CompareOrdinal(_strLinkNote, _pageNoteStored.Note) != 0
              );

          EditCheckFlagIf(
              EditCheck.Folders,
              () => !_listFoldersStored.SetEquals(_listFolders)
              );

          EditCheckFlagIf(
              EditCheck.Tags,
              () => !_listTagsStored.SetEquals(_listTags)
              );
        }
        else
        {
          _editCheckDiffs |=
              EditCheck.Icon |
              EditCheck.Note |
              EditCheck.Folders |
              EditCheck.Tags;
        }
      }

      RaisePropertyChanged(nameof(CanEditLocation));
    }

    /// <summary>
    /// Starts the stored-link read for a URL. If a read is already running, it is cancelled and the
    /// completion handler restarts the read for _linkUrlCurrent.
    /// </summary>
    private void StartFecthLinkEdit(LinkURL linkUrl)
    {
      if (linkUrl == null)
        return;

      if (_trackerFetchLink == null)
      {
        _bReprocess = false;

        // LinkStored is kept, so Stored_Open can tell whether the same link object came back.
        Stored_Close(false);

        _trackerFetchLink = _linkEditSource.Document.AsyncRead.StartFecthLinkEdit(
            linkUrl,
            true,
            true,
            AsyncFecthLinkEditComplete
            );

        RaisePropertyChanged(nameof(StoredLinkStatus));
        RaisePropertyChanged(nameof(HasBackground));
      }
      else
      {
        _trackerFetchLink.Cancel();
        _bReprocess = true;
      }
    }

    /// <summary>
    /// The completion callback is queued on the application dispatcher with BeginInvoke, so the
    /// Sync handler updates state and bound properties on the UI thread.
    /// </summary>
    private void AsyncFecthLinkEditComplete(ITracker tracker)
    {
      Action<ITracker> del = SyncFecthLinkEditComplete;
      Application.Current.Dispatcher.BeginInvoke(del, new object[] { tracker });
    }

    /// <summary>
    /// Handles the end of the stored-link read. A tracker that is no longer the current one is
    /// ignored. When nothing is stored and no restart is pending, an online page analysis follows.
    /// </summary>
    private void SyncFecthLinkEditComplete(ITracker tracker)
    {
      if (tracker != _trackerFetchLink)
        return;

      _trackerFetchLink = null;

      try
      {
        Linker.Engine.Actions.Read.FecthLinkEditResult fecthLinkEdit = null;

        fecthLinkEdit = tracker.Result as Linker.Engine.Actions.Read.FecthLinkEditResult;
        if (fecthLinkEdit != null)
        {
          Stored_Open(fecthLinkEdit);

          if (!_bReprocess)
          {
            if (fecthLinkEdit.Link == null)
            {
              StartFetchOnlineLink(_linkUrlCurrent);
            }
          }
        }
      }
      catch (Exception)
      {
      }

      RaisePropertyChanged(nameof(StoredLinkStatus));
      RaisePropertyChanged(nameof(HasBackground));

      // A pending restart reads the current URL again, so the most recent request is the one that
      // ends up applied.
      if (_bReprocess)
      {
        StartFecthLinkEdit(_linkUrlCurrent);
      }
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Starts the online page analysis. A second call while one is running cancels it and sets the
    /// shared restart flag.
    /// </summary>
    private void StartFetchOnlineLink(LinkURL linkUrl)
    {
      if (linkUrl == null)
        return;

      if (_trackerFetchPage == null)
      {
        ILinkerResourceService resService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();

        _bReprocess = false;

        _trackerFetchPage = resService.AquisitionManager.FetchAnalysis(_linkUrlCurrent.URL, AsyncFetchOnlineLinkComplete);

        RaisePropertyChanged(nameof(StoredLinkStatus));
        RaisePropertyChanged(nameof(HasBackground));
      }
      else
      {
        _trackerFetchPage.Cancel();
        _bReprocess = true;
      }
    }

    private void AsyncFetchOnlineLinkComplete(ITracker tracker)
    {
      Action<ITracker> del = SyncFetchOnlineLinkComplete;
      Application.Current.Dispatcher.BeginInvoke(del, new object[] { tracker });
    }

    /// <summary>
    /// Applies page analysis results to the editable copy: online details, resolved location,
    /// offline sync and metadata. An icon download follows when no icon is shown yet and the site
    /// may have one.
    /// </summary>
    private void SyncFetchOnlineLinkComplete(ITracker tracker)
    {
      if (tracker != _trackerFetchPage)
        return;

      _trackerFetchPage = null;

      try
      {
        ResultAnalysisAquired analysisResult = null;

        analysisResult = tracker.Result as ResultAnalysisAquired;
        if (analysisResult != null)
        {
          if (_linkEdit != null && analysisResult.PageInfo != null)
          {
            LinkEditMapper.UpdateOnlineInformation(_linkEdit, analysisResult.PageInfo, true);
            LinkEditMapper.UpdateOnlineLocation(_linkEdit, analysisResult.PageInfo.ResponseUrl, analysisResult.PageInfo.HeadDetected);

            LinkEditMapper.SyncOfflineInformation(_linkEdit, false);

            Meta = OnlineMetaMapper.ToOnlineMeta(_linkEdit, analysisResult.PageInfo);

            if ( !_bReprocess )
            {
              if (_bitmapIcon == null && _linkEdit.HasPossibleIcon())
              {
                StartFetchOnlineIcon(_linkEdit.SiteOnline.IconPath);
              }
            }
          }
        }
      }
      catch (InternetFetchException exInetFetch)
      {
        // A not-found or bad-request response marks the page offline with the current time, and
        // marks the site offline if its status was still unknown.
        if (
          exInetFetch.Result.Status == ResponseStatus.NotFound ||
          exInetFetch.Result.Status == ResponseStatus.BadRequest
          )
        {
          if (_linkEdit != null)
          {
            _linkEdit.EnsureOnline();
            _linkEdit.PageOnline.OnlineStatus = OnlineState.Offline;
            _linkEdit.PageOnline.DateLastCheck = DateTime.Now;

            if (_linkEdit.SiteOnline.OnlineStatus == OnlineState.Unknown)
            {
              _linkEdit.SiteOnline.OnlineStatus = OnlineState.Offline;
            }
          }
        }
      }
      catch (Exception)
      {
      }

      // Refreshed after either outcome, because the online last-check date feeds the
      // PageOnlineLastCheck flag.
      Link_UpdateDiffs();
      RaisePropertyChanged(nameof(StoredLinkStatus));
      RaisePropertyChanged(nameof(HasBackground));

      if (_bReprocess)
      {
        StartFecthLinkEdit(_linkUrlCurrent);
      }
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Starts the icon download for a non-empty URL; a running download is cancelled and the shared
    /// restart flag is set.
    /// </summary>
    private void StartFetchOnlineIcon(string strIconUrl)
    {
      if (String.IsNullOrEmpty(strIconUrl))
        return;

      if (_trackerFetchOnlineIcon == null)
      {
        ILinkerResourceService resService = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();

        _bReprocess = false;

        _trackerFetchOnlineIcon = resService.AquisitionManager.FetchImage(strIconUrl, AsyncFetchOnlineIconComplete);

        RaisePropertyChanged(nameof(StoredLinkStatus));
        RaisePropertyChanged(nameof(HasBackground));
      }
      else
      {
        _trackerFetchOnlineIcon.Cancel();
        _bReprocess = true;
      }
    }

    private void AsyncFetchOnlineIconComplete(ITracker tracker)
    {
      Action<ITracker> del = SyncFetchOnlineIconComplete;
      Application.Current.Dispatcher.BeginInvoke(del, new object[] { tracker });
    }

    /// <summary>
    /// A downloaded icon is kept as unsaved bytes, shown, and recorded as succeeded under the URL
    /// the response came from. A not-found or bad-request response marks the icon broken and clears
    /// its path. Any failure clears the icon.
    /// </summary>
    private void SyncFetchOnlineIconComplete(ITracker tracker)
    {
      if (tracker != _trackerFetchOnlineIcon)
        return;

      _trackerFetchOnlineIcon = null;

      try
      {
        ResultImageAquired imageResult = null;

        imageResult = tracker.Result as ResultImageAquired;
        if (imageResult != null)
        {
          _abIcon = imageResult.Image;

          if (_abIcon != null)
          {
            IconImage = AsyncExchangeRead.OpenImage(_abIcon);

            _linkEdit.EnsureOnline();
            _linkEdit.SiteOnline.IconStatus = IconOnlineState.OnlineSucceeded;

            _linkEdit.SiteOnline.IconPath = imageResult.ResponseURL;
          }
        }
      }
      catch (InternetFetchException exInetFetch)
      {
        if (_linkEdit != null && (exInetFetch.Result.Status == ResponseStatus.BadRequest || exInetFetch.Result.Status == ResponseStatus.NotFound))
        {
          _linkEdit.EnsureOnline();
          _linkEdit.SiteOnline.IconStatus = IconOnlineState.Broken;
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

      // Called after every outcome so the Icon flag follows whether unsaved bytes are present.
      LinkExtras_UpdateDiffs();
      RaisePropertyChanged(nameof(StoredLinkStatus));
      RaisePropertyChanged(nameof(HasBackground));

      if (_bReprocess)
      {
        StartFecthLinkEdit(_linkUrlCurrent);
      }
      CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// Reads one value from each link and sets the flag when funcEquals says they differ, clearing
    /// it otherwise. For example, titles "A" and "B" set bit 2.
    /// </summary>
    private void EditCheckDiff<TValue>(
        EditCheck flag,
        LinkEdit editLinkOne,
        LinkEdit editLinkTwo,
        Func<LinkEdit, TValue> funcGet,
        Func<TValue, TValue, bool> funcEquals
        )
    {
      TValue objOriginalOne = funcGet(editLinkOne);
      TValue objOriginalTwo = funcGet(editLinkTwo);

      bool bEquals = funcEquals(objOriginalOne, objOriginalTwo);

      if (!bEquals)
      {
        _editCheckDiffs |= flag;
      }
      else
      {
        _editCheckDiffs &= ~flag;
      }
    }

    /// <summary>
    /// Runs the action only when the flag is clear. For example, with Title (2) set, the stored
    /// title is not copied over the edited one.
    /// </summary>
    private void DoIfNotSet( EditCheck flag, Action actionDo )
    {
      if ((_editCheckDiffs & flag) == 0)
      {
        actionDo();
      }
    }

    /// <summary>
    /// Sets the flag when the condition holds and clears it otherwise, so each call fully decides
    /// that one bit.
    /// </summary>
    private void EditCheckFlagIf(EditCheck flag, Func<bool> funcCondition)
    {
      if (funcCondition())
      {
        _editCheckDiffs |= flag;
      }
      else
      {
        _editCheckDiffs &= ~flag;
      }
    }
  }
}
