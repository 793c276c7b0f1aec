/*
 * Carries an icon path and the cache state that path moved to, so listeners can update every link
 * using that path.
 */
using System;
using Linker.Storage.Contract.Constant;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView.Events
{
  public class IconStateChangedEventArgs : EventArgs
  {
    #region Class Fields ...

    private readonly string _iconPath;
    private readonly IconCacheState _cacheState;

    #endregion //Class Fields ...

    /// <summary>
    /// The constructor is internal, so only code in this assembly can create these arguments.
    /// </summary>
    internal IconStateChangedEventArgs(string iconPath, IconCacheState cacheState)
    {
      _iconPath = iconPath;
      _cacheState = cacheState;
    }

    public string IconPath
    {
      get { return _iconPath; }
    }

    public IconCacheState CacheState
    {
      get { return _cacheState; }
    }
  }
}
