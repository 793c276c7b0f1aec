using System;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  /// <summary>
  /// The selection of an item of a bound list changed.
  /// </summary>
  public class BoundSelectChangeEventArgs<T> : EventArgs
  {
    #region Constructors
    public BoundSelectChangeEventArgs(ItemSelect<T> item)
    {
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item whose selection changed.
    /// </summary>
    public ItemSelect<T> Item { get; }
    #endregion
  }
}
