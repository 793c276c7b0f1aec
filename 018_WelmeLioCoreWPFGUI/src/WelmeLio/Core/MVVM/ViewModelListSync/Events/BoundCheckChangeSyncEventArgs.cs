using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  /// <summary>
  /// The tick of an item of a synchronised list changed.
  /// </summary>
  public class BoundCheckChangeSyncEventArgs<TKey, T> : EventArgs where T : IIdenifiable<TKey>
  {
    #region Constructors
    public BoundCheckChangeSyncEventArgs(ItemCheckSync<TKey, T> item)
    {
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item concerned.
    /// </summary>
    public ItemCheckSync<TKey, T> Item { get; }
    #endregion
  }
}
