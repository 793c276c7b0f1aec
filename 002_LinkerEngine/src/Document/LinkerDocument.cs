/*
 * Represents one open link document. It owns the storage, the cache file handle, the async read
 * and update helpers and the background link-check and sync managers. A document built without a
 * file handle is a landing zone: it has no sync manager and never loads or saves settings.
 * Disposal saves settings and stops the managers and helpers, then disposes the storage and
 * finally closes the cache copy. A link count fetched in the background fixes LargeStart once, and
 * StartServices combines application mode, that count and the landing-zone flag to decide whether
 * each manager runs. _syncObject guards the count, its pending request and the event delegate.
 */
using System;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineCheck;
using Linker.Engine.AsyncOperation.OnlineCheck.Constant;
using Linker.Engine.AsyncOperation.OnlineCheck.Extras;
using Linker.Engine.AsyncOperation.OnlineSync;
using Linker.Engine.Actions.Read;
using Linker.Engine.Constant;
using Linker.Engine.Document.FileCache;
using Linker.Engine.Helper;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Persistence.Macro;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Document
{
  public class LinkerDocument : IDisposable
  {
    #region Members Variables

    /// <summary>
    /// _openLarge is written under this lock but read without it.
    /// </summary>
    private readonly Object _syncObject = new Object();
    private Boolean _bDisposed;

    //Document

    private LocalFileHandle _fileHandle;
    private IWebLynxStorage _linkerStorage;

    //User Interface related
    private Boolean _syncActive;
    private Boolean _landingZone;
    /// <summary>
    /// Starts true, so LargeStart reports a large document until the first count arrives.
    /// </summary>
    private Boolean _openLarge = true;
    private Int32? _totalLinkCount;
    private ApplicationMode _applicationMode;

    //Online Checking and Syncing
    private LinkCheckManager _linkCheckManager;
    private LinkSyncManagerPassive _linkSyncManager;

    //Asynchronous operations for GUI
    private AsyncExchangeRead _asyncExchangeRead;
    private AsyncExchangeUpdate _asyncExchangeUpdate;

    //Trackers
    private ITracker _trackerCount;

    #endregion

    public LinkerDocument(LocalFileHandle fileHandle, IWebLynxStorage linkerStorage)
    {
      _fileHandle = fileHandle;
      _linkerStorage = linkerStorage;

      // A null handle marks a landing zone: no sync manager is created, no settings are loaded or
      // saved, and no cache copy is closed on dispose.
      _landingZone = _fileHandle == null;

      _asyncExchangeRead = new AsyncExchangeRead(this);
      _asyncExchangeUpdate = new AsyncExchangeUpdate(this);
      _linkCheckManager = new LinkCheckManager(this);

      if (!_landingZone)
      {
        IAppEnvironmentService environmentService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
        _linkSyncManager = new LinkSyncManagerPassive(this, environmentService.MakeApplicationTempDirectory("Sync"));
        _linkSyncManager.StateChanged += _linkSyncManager_StateChanged;

        _LoadSettings();
      }

      // This cleanup runs for every document, including a landing zone.
      _linkerStorage.CleanOrphanedFolders();
      _linkerStorage.CleanOrphanedTags();
    }

    public void Dispose()
    {
      DisposeObject(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The order matters. Settings are saved while the storage is still open, and the managers and
    /// helpers are stopped before the storage is disposed. The cache copy is closed last, after the
    /// storage that uses it has been disposed.
    /// </summary>
    protected virtual void DisposeObject(Boolean bDisposing)
    {
      if (!_bDisposed)
      {
        if (bDisposing)
        {
          if (!_landingZone)
          {
            _SaveSettings();
          }

          if (_linkCheckManager != null)
          {
            _linkCheckManager.Dispose();
            _linkCheckManager = null;
          }

          if (_linkSyncManager != null)
          {
            _linkSyncManager.StateChanged -= _linkSyncManager_StateChanged;
            _linkSyncManager.Dispose();
            _linkSyncManager = null;
          }

          if (_asyncExchangeRead != null)
          {
            _asyncExchangeRead.Dispose();
            _asyncExchangeRead = null;
          }

          if (_asyncExchangeUpdate != null)
          {
            _asyncExchangeUpdate.Dispose();
            _asyncExchangeUpdate = null;
          }

          if (_linkerStorage != null)
          {
            // Passes true only when sync has become active and the document is not a landing zone.
            _linkerStorage.CleanOrphanedData(_syncActive && !_landingZone);
            _linkerStorage.Dispose();
            _linkerStorage = null;
          }

          if (_fileHandle != null)
          {
            // When CanSave is false the original is only closed and the cache files are deleted,
            // so the edits are dropped.
            _fileHandle.CloseCachedCopy(DocumentCapabilities.CanSave(this));
            _fileHandle = null;
          }
        }
      }
      // This is also set on the finalizer path, which releases nothing itself; any later Dispose
      // then does nothing.
      _bDisposed = true;
    }

    protected Boolean Disposed
    {
      get { return _bDisposed; }
    }

    protected void ThrowIfDisposed()
    {
      if (_bDisposed)
        throw new ObjectDisposedException(GetType().FullName);
    }

    ~LinkerDocument()
    {
      DisposeObject(false);
    }

    public void Close()
    {
      Dispose();
    }


    public Boolean LandingZone
    {
      get { return _landingZone; }
    }


    /// <summary>
    /// Only a change from false to true is applied. Once sync is active it stays active for the
    /// document's life, even if the bucket later reads empty.
    /// </summary>
    public Boolean SyncActive
    {
      get { return _syncActive; }
      private set
      {
        if (!Equals(_syncActive, value))
        {
          if (value)
          {
            _syncActive = value;
          }
        }
      }
    }


    #region Basic Storage Access and Functions

    public String FileName
    {
      get { return _fileHandle?.OriginalFileName; }
    }


    /// <summary>
    /// Only the first assignment sets _openLarge. A first count of 600 gives true and 300 gives
    /// false, while a null first value counts as Int32.MaxValue and gives true. Later counts do not
    /// change it.
    /// </summary>
    public Int32? LinkCount
    {
      get { lock (_syncObject) return _totalLinkCount; }
      private set
      {
        lock (_syncObject)
        {
          if (!_totalLinkCount.HasValue)
            _openLarge = value.GetValueOrDefault(Int32.MaxValue) > LiteLimits.MAX_LITE_LINKS;
          _totalLinkCount = value;
        }
      }
    }


    public Boolean LargeStart
    {
      get { return _openLarge; }
    }


    public ApplicationMode ApplicationMode
    {
      get { return _applicationMode; }
      set { _applicationMode = value; }
    }


    public IWebLynxStorage LinkerStorage
    {
      get { return _linkerStorage; }
    }


    public LinkCheckManager LinkCheckManager
    {
      get { return _linkCheckManager; }
    }


    public LinkSyncManagerPassive LinkSyncManager
    {
      get { return _linkSyncManager; }
    }

    public AsyncExchangeRead AsyncRead { get { return _asyncExchangeRead; } }
    public AsyncExchangeUpdate AsyncUpdate { get { return _asyncExchangeUpdate; } }

    #endregion


    #region Background Services

    /// <summary>
    /// The first flag combines Restricted or Prohibited mode, a known small count and the landing
    /// zone. Each manager's target is that flag combined with its own enable settings. If the
    /// target differs from the running state, StartService is called with it; otherwise the link
    /// checker is woken and sync is left alone.
    /// </summary>
    public void StartServices(Boolean syncActivated)
    {
      Boolean restricted = (_applicationMode == ApplicationMode.Restricted || _applicationMode == ApplicationMode.Prohibited ||
        (_totalLinkCount.HasValue && !_openLarge) || _landingZone);

      if (LinkCheckManager != null)
      {
        Boolean start = restricted && (LinkCheckManager.LinkCheckNewEnabled || LinkCheckManager.LinkCheckBackgroundEnabled || LinkCheckManager.IconDownloadEnabled);
        if (start != LinkCheckManager.IsRunning())
          LinkCheckManager.StartService(start);
        else
          LinkCheckManager.WakeService();
      }

      if (LinkSyncManager != null)
      {
        Boolean start = restricted && syncActivated && LinkSyncManager.SynchronizationEnabled;
        if (start != LinkSyncManager.IsRunning())
          LinkSyncManager.StartService(start);
      }
    }

    #endregion


    #region Settings Storage Access

    public void LoadSettings()
    {
      _LoadSettings();
    }

    public void SaveSettings()
    {
      _SaveSettings();
    }

    /// <summary>
    /// After disposal the storage is null, so the default is returned, and UpdateSetting returns
    /// false.
    /// </summary>
    public T GetSetting<T>(String strName, T tDefault)
    {
      if (_linkerStorage == null)
        return tDefault;

      return SettingStoreHelper.GetValue<T>(_linkerStorage.SettingsStorage,
        SettingType.General, strName, tDefault);
    }

    public Boolean UpdateSetting<T>(String strName, T strValue)
    {
      if (_linkerStorage == null)
        return false;

      return SettingStoreHelper.SetValue<T>(_linkerStorage.SettingsStorage,
        SettingType.General, strName, strValue);
    }

    #endregion


    #region Link Management & Updating

    public void LinkClicked(ILinkIDEquate linkID)
    {
      _linkerStorage.LinkClicked(linkID);
    }

    public ILinkStorage OpenLinkStorage()
    {
      return _linkerStorage.LinkEditStorage;
    }

    public IIconStorage OpenIconStorage()
    {
      return _linkerStorage.IconStorage;
    }


    #endregion


    #region Events

    private event EventHandler _eventLinkCountChanged;

    public event EventHandler LinkCountChanged
    {
      add { lock (_syncObject) { _eventLinkCountChanged += value; } }
      remove { lock (_syncObject) { _eventLinkCountChanged -= value; } }
    }

    /// <summary>
    /// The delegate is copied under the lock and invoked outside it, so handlers run without
    /// holding _syncObject.
    /// </summary>
    protected internal virtual void OnLinkCountChanged()
    {
      EventHandler copy;
      lock (_syncObject)
      {
        copy = _eventLinkCountChanged;
      }
      copy?.Invoke(this, EventArgs.Empty);
    }

    #endregion


    #region Async requests

    public void StartFetchLinkCount()
    {
      // Only one count request is in flight at a time, and repeat calls while one is pending are
      // ignored. The request is recorded under the lock its completion takes, so the completion
      // never runs before it is recorded.
      lock (_syncObject)
      {
        if (_trackerCount == null)
        {
          _trackerCount = _asyncExchangeRead.StartFetchTotalLinkCount(AsyncFetchLinkCountComplete);
        }
      }
    }

    #endregion


    #region Private Methods

    /// <summary>
    /// A completion whose tracker is not the recorded one is ignored. Clearing the tracker lets the
    /// next StartFetchLinkCount issue a new request. The event is raised only when the count
    /// differs from the stored one.
    /// </summary>
    private void AsyncFetchLinkCountComplete(ITracker<FetchTotalLinkCountResult> tracker)
    {
      lock (_syncObject)
      {
        if (tracker != _trackerCount)
          return;

        _trackerCount = null;
      }
      FetchTotalLinkCountResult result = tracker.Result;
      if (LinkCount != result.LinkCount)
      {
        LinkCount = result.LinkCount;
        OnLinkCountChanged();
      }
    }

    /// <summary>
    /// A null bucket ID counts as Guid.Empty, so SyncActive is asked to become true only for a real
    /// bucket.
    /// </summary>
    void _linkSyncManager_StateChanged(Object sender, EventArgs e)
    {
      SyncActive = _linkSyncManager.BucketID.GetValueOrDefault() != Guid.Empty;
    }

    /// <summary>
    /// Uses the same keys and fallbacks as DocumentMacros.InitialiseDefaultSettings, and the stored
    /// whole days become a TimeSpan. The bucket ID is null when the key is absent.
    /// </summary>
    private void _LoadSettings()
    {
      if (LinkCheckManager != null)
      {
        LinkCheckManager.LinkCheckNewEnabled = this.GetSetting("LinkCheck/NewEnabled", true);
        LinkCheckManager.CheckWindowNew = new CheckWindow(
          this.GetSetting("LinkCheck/NewPeriod", CheckPeriod.Always),
          this.GetSetting("LinkCheck/NewStart", TimeSpan.Zero),
          this.GetSetting("LinkCheck/NewEnd", TimeSpan.Zero));

        LinkCheckManager.LinkCheckBackgroundEnabled = this.GetSetting("LinkCheck/BackgroundEnabled", true);
        LinkCheckManager.LinkCheckBackgroundLapse = TimeSpan.FromDays(this.GetSetting(
          "LinkCheck/BackgroundLapse", 15));
        LinkCheckManager.CheckWindowBackground = new CheckWindow(
          this.GetSetting("LinkCheck/BackgroundPeriod", CheckPeriod.Always),
          this.GetSetting("LinkCheck/BackgroundStart", TimeSpan.Zero),
          this.GetSetting("LinkCheck/BackgroundEnd", TimeSpan.Zero));

        LinkCheckManager.IconDownloadEnabled = this.GetSetting("LinkCheck/IconDownload", true);
      }

      if (LinkSyncManager != null)
      {
        LinkSyncManager.SynchronizationEnabled = this.GetSetting("Sync/Enabled", true);
        LinkSyncManager.BucketID = this.GetSetting<Guid?>("Sync/BucketName", null);
      }
    }

    /// <summary>
    /// The lapse is cut to whole days, so 15.9 days is stored as 15 and anything under a day is
    /// stored as 0.
    /// </summary>
    internal void _SaveSettings()
    {
      if (LinkCheckManager != null)
      {
        this.UpdateSetting("LinkCheck/NewEnabled",
          LinkCheckManager.LinkCheckNewEnabled);

        this.UpdateSetting("LinkCheck/NewPeriod",
          LinkCheckManager.CheckWindowNew.CheckPeriod);
 
        this.UpdateSetting("LinkCheck/NewStart",
          LinkCheckManager.CheckWindowNew.CheckStart);

        this.UpdateSetting("LinkCheck/NewEnd",
          LinkCheckManager.CheckWindowNew.CheckEnd);

        this.UpdateSetting("LinkCheck/BackgroundEnabled",
          LinkCheckManager.LinkCheckBackgroundEnabled);

        //We cannot use the hours, as this is not supported by ColumnXmlSerialise
        this.UpdateSetting("LinkCheck/BackgroundLapse",
          (Int32)LinkCheckManager.LinkCheckBackgroundLapse.TotalDays);

        this.UpdateSetting("LinkCheck/BackgroundPeriod",
          LinkCheckManager.CheckWindowBackground.CheckPeriod);

        this.UpdateSetting("LinkCheck/BackgroundStart",
          LinkCheckManager.CheckWindowBackground.CheckStart);

        this.UpdateSetting("LinkCheck/BackgroundEnd",
          LinkCheckManager.CheckWindowBackground.CheckEnd);

        this.UpdateSetting("LinkCheck/IconDownload",
          LinkCheckManager.IconDownloadEnabled);

      }

      if (LinkSyncManager != null)
      {
        this.UpdateSetting("Sync/Enabled", LinkSyncManager.SynchronizationEnabled);
        // The bucket ID is written even when it is null.
        this.UpdateSetting("Sync/BucketName", LinkSyncManager.BucketID);
      }
    }

    #endregion
  }
}
