using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  /// <summary>
  /// An edit of an item of a synchronised list began or ended.
  /// </summary>
  public class BoundSelectEditSyncEventArgs<TKey, T> : EventArgs where T : IIdenifiable<TKey>
  {
    #region Constructors
    public BoundSelectEditSyncEventArgs(ItemEditSync<TKey, T> item, bool bCancelled)
    {
      Item = item;
      Cancelled = bCancelled;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item concerned.
    /// </summary>
    public ItemEditSync<TKey, T> Item { get; }

    /// <summary>
    /// Whether the edit that ended was cancelled.
    /// </summary>
    public bool Cancelled { get; }
    #endregion
  }
}
