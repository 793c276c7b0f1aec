/*
 * Adds a SelectionChanged event to the bound list: when an item's selection changes, the override
 * raises it with that item and then passes on to the base handler.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Events;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher
{
  /// <summary>
  /// A bound list that reports selection changes.
  /// </summary>
  public class BoundItemCollectionSelect<T, TItem> : BoundItemCollection<T, TItem> where TItem : ItemSelect<T>
  {
    #region Events
    /// <summary>
    /// Raised when an item's selection changes.
    /// </summary>
    public event BoundSelectChangeEventHandler<T, TItem> SelectionChanged;
    #endregion

    #region Constructors
    /// <summary>
    /// Passes the item factory and the comparer on unchanged; a null comparer reaches the base as
    /// null.
    /// </summary>
    public BoundItemCollectionSelect(Func<T, TItem> funcCreate, IEqualityComparer<T> comparer = null)
      : base(funcCreate, comparer)
    {
    }
    #endregion

    #region Overrides
    protected override void OnItemSelectChanged(TItem item)
    {
      // Runs only when handlers are attached, and always before the base handler.
      SelectionChanged?.Invoke(this, new BoundSelectChangeEventArgs<T>(item));
      base.OnItemSelectChanged(item);
    }
    #endregion
  }
}
