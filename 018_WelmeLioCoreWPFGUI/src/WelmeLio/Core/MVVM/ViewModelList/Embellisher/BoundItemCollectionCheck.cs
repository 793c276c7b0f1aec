using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Events;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher
{
  /// <summary>
  /// A bound list of items with tick boxes, reporting tick and selection changes.
  /// </summary>
  public class BoundItemCollectionCheck<T, TItem> : BoundItemCollectionSelect<T, TItem> where TItem : ItemCheck<T>
  {
    #region Events
    /// <summary>
    /// Raised when an item's tick changes.
    /// </summary>
    public event BoundCheckChangeEventHandler<T, TItem> CheckChanged;
    #endregion

    #region Constructors
    public BoundItemCollectionCheck(Func<T, TItem> funcCreate, IEqualityComparer<T> comparer = null)
      : base(funcCreate, comparer)
    {
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// The ticked models, in list order.
    /// </summary>
    public IEnumerable<T> GetCheckedItems()
    {
      return this.Where(item => item.IsChecked == true).Select(item => item.Model);
    }

    /// <summary>
    /// Number of ticked items.
    /// </summary>
    public int CheckedCount => this.Count(item => item.IsChecked == true);

    /// <summary>
    /// Ticks the models that match and clears the others.
    /// </summary>
    public void SetCheckedItems(Func<T, bool> funcCheck)
    {
      foreach (TItem item in this.ToList())
        item.IsChecked = funcCheck(item.Model);
    }
    #endregion

    #region Overrides
    protected override void OnItemCheckChanged(TItem item)
    {
      CheckChanged?.Invoke(this, new BoundCheckChangeEventArgs<T>(item));
      base.OnItemCheckChanged(item);
    }
    #endregion
  }
}
