using System;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Embellisher
{
  /// <summary>
  /// A synchronised list of items edited in place, reporting edits and selection changes.
  /// </summary>
  public class BoundItemCollectionEditSync<TKey, T, TItem> : BoundItemCollectionSelectSync<TKey, T, TItem>
    where T : IIdenifiable<TKey>
    where TItem : ItemEditSync<TKey, T>
  {
    #region Events
    /// <summary>
    /// Raised when an item's edit begins.
    /// </summary>
    public event BoundSelectEditSyncEventHandler<TKey, T, TItem> BeginEdit;

    /// <summary>
    /// Raised when an item's edit ends, kept or cancelled.
    /// </summary>
    public event BoundSelectEditSyncEventHandler<TKey, T, TItem> EndEdit;
    #endregion

    #region Constructors
    public BoundItemCollectionEditSync(Func<T, TItem> funcCreate) : base(funcCreate)
    {
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Ends every edit in the list, dropping them when bCancel.
    /// </summary>
    public void CloseEdit(bool bCancel)
    {
      foreach (TItem item in this.Where(entry => entry.IsEditing).ToList())
      {
        if (bCancel)
          item.CancelEdit();
        else
          item.IsEditing = false;
      }
    }
    #endregion

    #region Overrides
    protected override void OnItemEditChanged(TItem item, bool bEditing)
    {
      if (bEditing)
        BeginEdit?.Invoke(this, new BoundSelectEditSyncEventArgs<TKey, T>(item, false));
      else
        EndEdit?.Invoke(this, new BoundSelectEditSyncEventArgs<TKey, T>(item, item.EditCancelled));
      base.OnItemEditChanged(item, bEditing);
    }
    #endregion
  }
}
