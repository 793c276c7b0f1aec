using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  /// <summary>
  /// The tick of an item of a bound list changed.
  /// </summary>
  public class BoundCheckChangeEventArgs<T> : EventArgs
  {
    #region Constructors
    public BoundCheckChangeEventArgs(ItemCheck<T> item)
    {
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item whose tick changed.
    /// </summary>
    public ItemCheck<T> Item { get; }
    #endregion
  }
}
