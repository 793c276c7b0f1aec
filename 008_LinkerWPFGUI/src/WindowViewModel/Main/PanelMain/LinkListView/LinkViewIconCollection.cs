/*
 * Holds the LinkViewIcon items for a list of LinkView models and connects them to a
 * LocalIconCache. Items ask for bitmaps through FetchIcon, which forwards to the cache with
 * downloading enabled. When the cache reports a state change, possibly from a background callback,
 * the handler moves to the WPF dispatcher. It then writes the new state into every model with that
 * icon path, which makes each item re-raise IconImage.
 */
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Storage.Contract.Model.Composite;
using Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView.Events;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Linker.Engine.Actions.Read;
using Linker.Storage.Contract.Constant;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView
{
  public class LinkViewIconCollection : BoundItemCollectionSelectSync<long, LinkView, LinkViewIcon>
  {
    #region Class Fields ...

    private LocalIconCache _localIconCache;

    #endregion //Class Fields ...

    public LinkViewIconCollection(Func<LinkView, LinkViewIcon> funcCreateDest) :
      base(funcCreateDest)
    {
    }

    public LocalIconCache IconCache
    {
      get { return _localIconCache; }
      set
      {
        // Replacing the cache moves the event subscription, so only the current cache can update
        // items. Assigning the same instance does nothing.
        if (!ReferenceEquals(_localIconCache, value))
        {
          if (_localIconCache != null)
            _localIconCache.IconStateChanged -= _localIconCache_IconStateChanged;
          _localIconCache = value;
          if (_localIconCache != null)
            _localIconCache.IconStateChanged += _localIconCache_IconStateChanged;
        }
      }
    }

    internal BitmapImage FetchIcon(LinkViewIcon item)
    {
      if (_localIconCache != null)
        return _localIconCache.FetchIcon(item.Link, true);
      return null;
    }

    private void _localIconCache_IconStateChanged(object sender, IconStateChangedEventArgs e)
    {
      Action actionUpdated = () => RefreshIcons(e.IconPath, e.CacheState);
      // BeginInvoke queues the update on the UI thread without blocking the thread that raised the
      // event.
      Application.Current.Dispatcher.BeginInvoke(actionUpdated);
    }

    private void RefreshIcons(string iconPath, IconCacheState cacheState)
    {
      // Several links can share one icon path, so every matching item is updated. A path with no
      // items changes nothing.
      foreach (LinkViewIcon linkViewIcon in this.Where(v => v.Model.IconPath == iconPath))
      {
        linkViewIcon.Model.IconCacheStatus = cacheState;
      }
    }
  }
}
