using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  /// <summary>
  /// The selection of an item of a synchronised list changed.
  /// </summary>
  public class BoundSelectChangeSyncEventArgs<TKey, T> : EventArgs where T : IIdenifiable<TKey>
  {
    #region Constructors
    public BoundSelectChangeSyncEventArgs(ItemSelectSync<TKey, T> item)
    {
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item concerned.
    /// </summary>
    public ItemSelectSync<TKey, T> Item { get; }
    #endregion
  }
}
