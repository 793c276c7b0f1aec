using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModel.Events;
using WelmeLio.Core.MVVM.ViewModelList;

namespace WelmeLio.Core.MVVM.ViewModelListSync
{
  /// <summary>
  /// A bound list of keyed models, matched by key and kept in step with storage (Load, Update,
  /// Remove, RemoveNot, Clear: the members of the storage side's IListCollectionSync).
  /// </summary>
  public class BoundItemCollectionSync<TKey, T, TItem> : BoundItemCollection<T, TItem>
    where T : IIdenifiable<TKey>
    where TItem : ItemSelectSync<TKey, T>
  {
    #region Data Members
    private readonly Dictionary<TKey, TItem> _dicItems = new Dictionary<TKey, TItem>();
    #endregion

    #region Events
    /// <summary>
    /// Raised when a property of an item (other than its view state) changes.
    /// </summary>
    public event EventHandler<ItemPropertyChangedEventArgs<T, TItem>> ItemPropertyChanged;
    #endregion

    #region Constructors
    public BoundItemCollectionSync(Func<T, TItem> funcCreate)
      : base(funcCreate, new KeyComparer())
    {
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// The item of the model (matched by key), or null.
    /// </summary>
    public override TItem FindEntry(T tModel)
    {
      return tModel == null ? null : FindEntry(tModel.ID);
    }

    /// <summary>
    /// The item with the key, or null.
    /// </summary>
    public TItem FindEntry(TKey key)
    {
      if (key == null)
        return null;
      _dicItems.TryGetValue(key, out TItem item);
      return item;
    }

    /// <summary>
    /// Position of the model with the key, or -1.
    /// </summary>
    public int IndexOf(TKey key)
    {
      TItem item = FindEntry(key);
      return item == null ? -1 : IndexOf(item);
    }

    /// <summary>
    /// The model with the key, or the default.
    /// </summary>
    public T Find(TKey key)
    {
      TItem item = FindEntry(key);
      return item == null ? default(T) : item.Model;
    }

    /// <summary>
    /// Updates the models already held (actUpdate(source, held), then re-sorted) and adds the
    /// others; true when any model was given.
    /// </summary>
    public bool Update(IEnumerable<T> enumModels, Action<T, T> actUpdate)
    {
      return Update(enumModels, tModel => tModel, actUpdate);
    }

    /// <summary>
    /// Updates from source objects: funcNew makes the model of each (its key finds the one held);
    /// a held model is updated with actUpdate(source, held) and re-sorted, a new one added. True
    /// when any source was given.
    /// </summary>
    public bool Update<TSource>(IEnumerable<TSource> enumSource, Func<TSource, T> funcNew, Action<TSource, T> actUpdate)
    {
      if (enumSource == null)
        return false;

      bool bChanged = false;
      foreach (TSource tSource in enumSource)
      {
        bChanged = true;
        T tModel = funcNew(tSource);
        TItem item = FindEntry(tModel.ID);
        if (item == null)
        {
          Add(tModel);
          continue;
        }

        actUpdate(tSource, item.Model);
        if (SortComparer == null)
          continue;

        // SortPosition counts the item itself when it stands before its new place.
        int intOld = IndexOf(item);
        int intNew = SortPosition(item.Model);
        if (intNew > intOld)
          intNew--;
        if (intNew != intOld)
          Move(intOld, intNew);
      }
      return bChanged;
    }

    /// <summary>
    /// Removes the model with the key.
    /// </summary>
    public bool Remove(TKey key)
    {
      TItem item = FindEntry(key);
      return item != null && Remove(item);
    }

    /// <summary>
    /// Removes the models with the keys; returns how many went.
    /// </summary>
    public int Remove(IEnumerable<TKey> enumKeys)
    {
      if (enumKeys == null)
        return 0;

      int intCount = 0;
      foreach (TKey key in enumKeys.ToList())
      {
        if (Remove(key))
          intCount++;
      }
      return intCount;
    }

    /// <summary>
    /// Removes every model whose key is not listed (nothing when the list is null); returns how
    /// many went.
    /// </summary>
    public int RemoveNot(IEnumerable<TKey> enumKeys)
    {
      if (enumKeys == null)
        return 0;

      HashSet<TKey> setKeep = new HashSet<TKey>(enumKeys);
      List<TItem> lstGone = this.Where(entry => !setKeep.Contains(entry.Model.ID)).ToList();
      foreach (TItem item in lstGone)
        Remove(item);
      return lstGone.Count;
    }

    /// <summary>
    /// Removes every model; true when there were any.
    /// </summary>
    public new bool Clear()
    {
      bool bHad = Count > 0;
      base.Clear();
      return bHad;
    }
    #endregion

    #region Overrides
    protected override void InsertItem(int index, TItem item)
    {
      // One item a key: an item with the key already held is replaced.
      _dicItems.TryGetValue(item.Model.ID, out TItem itemOld);
      _dicItems[item.Model.ID] = item;
      if (itemOld != null && !ReferenceEquals(itemOld, item))
      {
        int intOld = IndexOf(itemOld);
        base.RemoveItem(intOld);
        if (intOld < index)
          index--;
      }
      base.InsertItem(index, item);
    }

    protected override void SetItem(int index, TItem item)
    {
      _dicItems.Remove(this[index].Model.ID);
      _dicItems[item.Model.ID] = item;
      base.SetItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      TItem item = this[index];
      if (_dicItems.TryGetValue(item.Model.ID, out TItem itemHeld) && ReferenceEquals(itemHeld, item))
        _dicItems.Remove(item.Model.ID);
      base.RemoveItem(index);
    }

    protected override void ClearItems()
    {
      _dicItems.Clear();
      base.ClearItems();
    }

    protected override void OnItemReleased(TItem item)
    {
      if (!_dicItems.TryGetValue(item.Model.ID, out TItem itemHeld) || !ReferenceEquals(itemHeld, item))
        item.Release();
      base.OnItemReleased(item);
    }

    protected override void OnItemPropertyChanged(TItem item, string strPropertyName)
    {
      ItemPropertyChanged?.Invoke(this, new ItemPropertyChangedEventArgs<T, TItem>(item, strPropertyName));
      base.OnItemPropertyChanged(item, strPropertyName);
    }
    #endregion

    #region Key Comparer
    /// <summary>
    /// Models are the same when their keys are.
    /// </summary>
    private class KeyComparer : IEqualityComparer<T>
    {
      public bool Equals(T x, T y)
      {
        if (x == null || y == null)
          return x == null && y == null;
        return EqualityComparer<TKey>.Default.Equals(x.ID, y.ID);
      }

      public int GetHashCode(T obj)
      {
        return obj == null || obj.ID == null ? 0 : obj.ID.GetHashCode();
      }
    }
    #endregion
  }
}
