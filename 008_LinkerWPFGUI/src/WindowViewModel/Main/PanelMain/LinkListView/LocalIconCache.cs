/*
 * Caches icons by icon path, so links sharing a path share one entry, and fetches missing icons
 * through an AsyncExchangeRead. FetchIcon creates an entry in the Loading state on the first
 * request and starts the fetch after leaving the lock. LoadComplete receives the result, stores
 * the bytes or marks a miss, and raises IconStateChanged. Every read and write of the dictionary
 * and the event field happens under one lock object, and handlers are invoked after that lock is
 * released.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Actions.Read;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Constant;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView
{
  public class LocalIconCache
  {
    #region Class Fields ...

    private readonly AsyncExchangeRead _asyncExchange;
    /// <summary>
    /// Backing delegate for IconStateChanged; it is only read or changed while _objLock is held.
    /// </summary>
    private event IconStateChangedEventHandler _evntIconStateChanged;
    private readonly object _objLock = new object();
    private readonly Dictionary<string, CahceEntry>
      _dictIcons = new Dictionary<string, CahceEntry>();

    #endregion //Class Fields ...

    public LocalIconCache(AsyncExchangeRead iconExchange)
    {
      _asyncExchange = iconExchange;
    }

    public event IconStateChangedEventHandler IconStateChanged
    {
      add
      {
        lock(_objLock)
          _evntIconStateChanged += value;
      }
      remove
      {
        lock(_objLock)
          _evntIconStateChanged -= value;
      }
    }

    protected virtual void OnIconStateChanged(string iconPath, IconCacheState cacheState)
    {
      IconStateChangedEventHandler evntEvent;
      lock(_objLock)
      {
        // The delegate is copied under the lock and invoked outside it, so handlers do not run
        // while the lock is held.
        evntEvent = _evntIconStateChanged;
      }
      evntEvent?.Invoke(this, new IconStateChangedEventArgs(iconPath, cacheState));
    }


    public BitmapImage FetchIcon(LinkView linkFetch, bool bDownloadIfMissing)
    {
      // Links that ShouldTryFetchIcon rejects get null without touching the cache.
      if (!linkFetch.ShouldTryFetchIcon())
        return null;

      BitmapImage imageIcon = null;
      string strDownload = null;

      lock (_objLock)
      {
        // Three cases. An unknown path gets a new Loading entry and a fetch. An entry with bytes
        // or a bitmap returns its image. A CacheMiss entry is fetched again only when
        // bDownloadIfMissing is set. Any other entry, such as one still Loading or one marked
        // IconCreateFailed, returns null and starts no second request.
        CahceEntry cahceEntry = null;
        if (!_dictIcons.TryGetValue(linkFetch.IconPath, out cahceEntry))
        {
          cahceEntry = new CahceEntry();
          cahceEntry.CacheState = IconCacheState.Loading;
          strDownload = linkFetch.IconPath;
          _dictIcons.Add(linkFetch.IconPath, cahceEntry);
        }
        else if (cahceEntry.HaveImage())
        {
          // The Image getter may decode the bytes here, so decoding runs while the cache lock is
          // held.
          imageIcon = cahceEntry.Image;
        }
        else if (bDownloadIfMissing && cahceEntry.CacheState == IconCacheState.CacheMiss)
        {
          cahceEntry.CacheState = IconCacheState.Loading;
          strDownload = linkFetch.IconPath;
        }
      }
      if (strDownload != null)
      {
        // LoadComplete runs when this fetch finishes.
        _asyncExchange.StartFetchIcon(
          strDownload, LoadComplete);
      }
      return imageIcon;
    }

    #region Calluback handlers

    private void LoadComplete(ITracker<FetchIconResult>
      tracker)
    {
      string strDownloadAgain = null;
      IconStateChangedEventHandler evntChanged = null;
      // InvalidLink is reported when the returned URL has no entry in the dictionary.
      IconCacheState cacheState = IconCacheState.InvalidLink;
      FetchIconResult readResult = tracker.Result;

      lock (_objLock)
      {
        if (_dictIcons.TryGetValue(readResult.IconUrl, out CahceEntry cachedIcon))
        {
          if (readResult.IconData != null)
          {
            cachedIcon.UpdateImage(readResult.IconData);
            evntChanged = _evntIconStateChanged;
          }
          else if (cachedIcon.CacheState != IconCacheState.CacheMiss)
          {
            // On the first empty result the entry becomes CacheMiss and a download is started. A
            // second empty result while already in CacheMiss raises no event and starts nothing
            // further.
            strDownloadAgain = readResult.IconUrl;
            cachedIcon.CacheState = IconCacheState.CacheMiss;
            evntChanged = _evntIconStateChanged;
          }
          cacheState = cachedIcon.CacheState;
        }
      }
      evntChanged?.Invoke(this, new IconStateChangedEventArgs(readResult.IconUrl, cacheState));
      if(strDownloadAgain != null)
      {
        // This runs after the event, so listeners already see CacheMiss.
        _asyncExchange.StartDownloadIcon(strDownloadAgain);
      }
    }

    #endregion // Calluback handlers

    #region CahceEntry class

    /// <summary>
    /// Holds raw icon bytes or the bitmap built from them, together with the entry's cache state.
    /// </summary>
    private class CahceEntry
    {
      #region ClassFields

      private byte[] _imageData;
      private BitmapImage _bitmapImage;
      private IconCacheState _cacheState;

      #endregion

      #region Properties

      public BitmapImage Image
      {
        get
        {
          // The first read turns the stored bytes into a bitmap and drops the bytes. If decoding
          // returns null, the entry becomes IconCreateFailed and later reads return null.
          if (_imageData != null)
          {
            _bitmapImage = AsyncExchangeRead.OpenImage(_imageData);
            _imageData = null;
            _cacheState = _bitmapImage == null ? IconCacheState.IconCreateFailed : IconCacheState.IconCreateSuccess;
          }
          return _bitmapImage;
        }
      }

      public IconCacheState CacheState
      {
        get { return _cacheState; }
        set
        {
          _cacheState = value;
        }
      }

      #endregion //Properties

      #region Functions

      public void UpdateImage(byte[] imageData)
      {
        _imageData = imageData;
        _bitmapImage = null;
        // A null array marks IconCreateFailed; LoadComplete only calls this with data that is not
        // null.
        _cacheState = _imageData == null ? IconCacheState.IconCreateFailed : IconCacheState.IconDataReady;
      }

      public bool HaveImage()
      {
        // True while bytes wait to be decoded or a bitmap exists. False after a failed decode.
        return _imageData != null || _bitmapImage != null;
      }

      #endregion //Functions
    }

    #endregion //CahceEntry class
  }
}
