/*
 * Adds a SelectionChanged event to the key-synchronised list: each selection change of an item is
 * raised with that item before the base handler runs. The edit and tick lists derive from this
 * class and add their own events.
 */
using System;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
  /// <summary>
  /// A synchronised list that reports selection changes.
  /// </summary>
  public class BoundItemCollectionSelectSync<TKey, T, TItem> : BoundItemCollectionSync<TKey, T, TItem>
    where T : IIdenifiable<TKey>
    where TItem : ItemSelectSync<TKey, T>
  {
    #region Events
    /// <summary>
    /// Raised when an item's selection changes.
    /// </summary>
    public event BoundSelectChangeSyncEventHandler<TKey, T, TItem> SelectionChanged;
    #endregion

    #region Constructors
    /// <summary>
    /// Takes no comparer, because the base always matches models by their key.
    /// </summary>
    public BoundItemCollectionSelectSync(Func<T, TItem> funcCreate) : base(funcCreate)
    {
    }
    #endregion

    #region Overrides
    protected override void OnItemSelectChanged(TItem item)
    {
      // The sender is this list, typed as its synchronised base class.
      SelectionChanged?.Invoke(this, new BoundSelectChangeSyncEventArgs<TKey, T>(item));
      base.OnItemSelectChanged(item);
    }
    #endregion
  }
}
