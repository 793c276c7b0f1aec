using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
  /// <summary>
  /// A synchronised list of items with tick boxes, reporting ticks, edits and selection changes.
  /// </summary>
  public class BoundItemCollectionCheckSync<TKey, T, TItem> : BoundItemCollectionEditSync<TKey, T, TItem>
    where T : IIdenifiable<TKey>
    where TItem : ItemCheckSync<TKey, T>
  {
    #region Events
    /// <summary>
    /// Raised when an item's tick changes.
    /// </summary>
    public event BoundCheckChangeSyncEventHandler<TKey, T, TItem> CheckChanged;
    #endregion

    #region Constructors
    public BoundItemCollectionCheckSync(Func<T, TItem> funcCreate) : base(funcCreate)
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
    /// Sets each model's tick from the function: ticked, cleared, or undecided (null).
    /// </summary>
    public void SetCheckedItems(Func<T, bool?> funcCheck)
    {
      foreach (TItem item in this.ToList())
        item.IsChecked = funcCheck(item.Model);
    }

    /// <summary>
    /// Ticks (bCheck) or clears the models that match, leaving the others.
    /// </summary>
    public void SetCheckedItems(Func<T, bool> funcMatch, bool bCheck)
    {
      foreach (TItem item in this.Where(entry => funcMatch(entry.Model)).ToList())
        item.IsChecked = bCheck;
    }
    #endregion

    #region Overrides
    protected override void OnItemCheckChanged(TItem item)
    {
      CheckChanged?.Invoke(this, new BoundCheckChangeSyncEventArgs<TKey, T>(item));
      base.OnItemCheckChanged(item);
    }
    #endregion
  }
}
