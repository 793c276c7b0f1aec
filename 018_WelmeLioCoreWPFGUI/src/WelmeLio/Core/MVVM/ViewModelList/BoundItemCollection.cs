using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList
{
  /// <summary>
  /// A bindable list of models, each wrapped in an item that carries its view state; kept in
  /// SortComparer order when one is set.
  /// </summary>
  public class BoundItemCollection<T, TItem> : ObservableCollection<TItem>, IBoundItemCollection<T> where TItem : ItemSelect<T>
  {
    #region Data Members
    private readonly Func<T, TItem> _funcCreate;
    private readonly IEqualityComparer<T> _comparerEquality;
    private IComparer<T> _comparerSort = null;
    #endregion

    #region Constructors
    /// <summary>
    /// A list making its items with funcCreate and matching models with comparer (the default
    /// equality when null).
    /// </summary>
    public BoundItemCollection(Func<T, TItem> funcCreate, IEqualityComparer<T> comparer = null)
    {
      _funcCreate = funcCreate ?? throw new ArgumentNullException(nameof(funcCreate));
      _comparerEquality = comparer ?? EqualityComparer<T>.Default;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Order of the list; setting it sorts the list again. Null keeps the order of adding.
    /// </summary>
    public IComparer<T> SortComparer
    {
      get { return _comparerSort; }
      set
      {
        _comparerSort = value;
        Resort();
      }
    }

    /// <summary>
    /// The item of the model, or null.
    /// </summary>
    public TItem this[T tModel] => FindEntry(tModel);

    /// <summary>
    /// Number of selected items.
    /// </summary>
    public int SelectedCount => this.Count(item => item.IsSelected);
    #endregion

    #region Public Functions - Models
    /// <summary>
    /// The item of the model, or null.
    /// </summary>
    public virtual TItem FindEntry(T tModel)
    {
      return this.FirstOrDefault(item => _comparerEquality.Equals(item.Model, tModel));
    }

    /// <summary>
    /// The first model that matches, or the default.
    /// </summary>
    public T Find(Func<T, bool> funcMatch)
    {
      TItem item = this.FirstOrDefault(entry => funcMatch(entry.Model));
      return item == null ? default(T) : item.Model;
    }

    /// <summary>
    /// Position of the first model that matches, or -1.
    /// </summary>
    public int IndexOf(Func<T, bool> funcMatch)
    {
      for (int intIndex = 0; intIndex < Count; intIndex++)
      {
        if (funcMatch(this[intIndex].Model))
          return intIndex;
      }
      return -1;
    }

    /// <summary>
    /// Every model, in list order.
    /// </summary>
    public IEnumerable<T> GetAllItems()
    {
      return this.Select(item => item.Model);
    }

    /// <summary>
    /// Adds the model at its sort position; returns that position.
    /// </summary>
    public virtual int Add(T tModel)
    {
      TItem item = _funcCreate(tModel);
      int intIndex = SortPosition(tModel);
      InsertItem(intIndex, item);
      return IndexOf(item);
    }

    /// <summary>
    /// Adds the model, replacing an equal one already held; returns its position.
    /// </summary>
    public int AddReplace(T tModel)
    {
      Remove(tModel);
      return Add(tModel);
    }

    /// <summary>
    /// Adds the model at the position, or at its sort position when SortComparer is set.
    /// </summary>
    public void InsertModel(int intIndex, T tModel)
    {
      int intPosition = _comparerSort == null ? System.Math.Max(0, System.Math.Min(intIndex, Count)) : SortPosition(tModel);
      InsertItem(intPosition, _funcCreate(tModel));
    }

    /// <summary>
    /// Moves the model at one position to another; nothing when SortComparer keeps the order.
    /// </summary>
    public void MoveModel(int intFrom, int intTo)
    {
      if (_comparerSort != null || intFrom < 0 || intFrom >= Count || intTo < 0 || intTo >= Count)
        return;
      Move(intFrom, intTo);
    }

    /// <summary>
    /// Removes the model; false when it is not held.
    /// </summary>
    public virtual bool Remove(T tModel)
    {
      TItem item = FindEntry(tModel);
      if (item == null)
        return false;
      return Remove(item);
    }

    /// <summary>
    /// Removes the models that match; returns how many went.
    /// </summary>
    public int RemoveAll(Func<T, bool> funcMatch)
    {
      List<TItem> lstGone = this.Where(item => funcMatch(item.Model)).ToList();
      foreach (TItem item in lstGone)
        Remove(item);
      return lstGone.Count;
    }

    /// <summary>
    /// Removes the models listed; returns how many went.
    /// </summary>
    public int RemoveAll(IEnumerable<T> enumModels)
    {
      int intCount = 0;
      foreach (T tModel in enumModels.ToList())
      {
        if (Remove(tModel))
          intCount++;
      }
      return intCount;
    }

    /// <summary>
    /// Replaces the contents with the models.
    /// </summary>
    public virtual void Load(IEnumerable<T> enumModels)
    {
      Clear();
      if (enumModels == null)
        return;
      foreach (T tModel in enumModels)
        Add(tModel);
    }
    #endregion

    #region Public Functions - Selection
    /// <summary>
    /// The selected models, in list order.
    /// </summary>
    public IEnumerable<T> GetSelectedItems()
    {
      return this.Where(item => item.IsSelected).Select(item => item.Model);
    }

    /// <summary>
    /// The selected items, in list order.
    /// </summary>
    public IEnumerable<TItem> GetSelected()
    {
      return this.Where(item => item.IsSelected);
    }

    /// <summary>
    /// The first selected item, or null.
    /// </summary>
    public TItem FirstSelectedEntry()
    {
      return this.FirstOrDefault(item => item.IsSelected);
    }

    /// <summary>
    /// The model of the first selected item, or the default.
    /// </summary>
    public T FirstSelectedItem()
    {
      TItem item = FirstSelectedEntry();
      return item == null ? default(T) : item.Model;
    }

    /// <summary>
    /// Follows a list view's selection change into the items (a virtualising view does not reach
    /// the items it has not drawn): the added models become selected, the removed ones not.
    /// </summary>
    public void UpdateVirtualisedItems(IEnumerable<T> enumAdded, IEnumerable<T> enumRemoved)
    {
      foreach (T tModel in enumRemoved ?? Enumerable.Empty<T>())
      {
        TItem item = FindEntry(tModel);
        if (item != null)
          item.IsSelected = false;
      }
      foreach (T tModel in enumAdded ?? Enumerable.Empty<T>())
      {
        TItem item = FindEntry(tModel);
        if (item != null)
          item.IsSelected = true;
      }
    }

    /// <summary>
    /// Sets the selection of every item whose model is not listed.
    /// </summary>
    public void UpdateItemsNotIn(IEnumerable<T> enumModels, bool bSelected)
    {
      HashSet<T> setListed = new HashSet<T>(enumModels ?? Enumerable.Empty<T>(), _comparerEquality);
      foreach (TItem item in this.Where(entry => !setListed.Contains(entry.Model)).ToList())
        item.IsSelected = bSelected;
    }

    /// <summary>
    /// Position of the first selected item, or -1.
    /// </summary>
    public int FirstSelectedIndex()
    {
      for (int intIndex = 0; intIndex < Count; intIndex++)
      {
        if (this[intIndex].IsSelected)
          return intIndex;
      }
      return -1;
    }

    /// <summary>
    /// Positions of the selected items, first to last (last to first when bReverse).
    /// </summary>
    public IEnumerable<int> GetSelectedIndexes(bool bReverse)
    {
      IEnumerable<int> enumIndexes = Enumerable.Range(0, Count).Where(intIndex => this[intIndex].IsSelected);
      return bReverse ? enumIndexes.Reverse() : enumIndexes;
    }

    /// <summary>
    /// Selects only the model.
    /// </summary>
    public void SetSelectedItem(T tModel)
    {
      SetSelectedItems(model => _comparerEquality.Equals(model, tModel));
    }

    /// <summary>
    /// Selects the models that match and clears the others; false when none matched.
    /// </summary>
    public bool SetSelectedItems(Func<T, bool> funcSelect)
    {
      bool bAny = false;
      foreach (TItem item in this.ToList())
      {
        item.IsSelected = funcSelect(item.Model);
        bAny |= item.IsSelected;
      }
      return bAny;
    }

    /// <summary>
    /// Selects every item (bSelect) or none.
    /// </summary>
    public void SelectAllItems(bool bSelect)
    {
      SetSelectedItems(model => bSelect);
    }

    /// <summary>
    /// True when something is selected and the first item is not.
    /// </summary>
    public bool SelectionCanMoveUp()
    {
      return Count > 0 && SelectedCount > 0 && !this[0].IsSelected;
    }

    /// <summary>
    /// True when something is selected and the last item is not.
    /// </summary>
    public bool SelectionCanMoveDown()
    {
      return Count > 0 && SelectedCount > 0 && !this[Count - 1].IsSelected;
    }
    #endregion

    #region Protected Functions
    /// <summary>
    /// Position where the model goes in SortComparer order (the end without one).
    /// </summary>
    protected int SortPosition(T tModel)
    {
      if (_comparerSort == null)
        return Count;

      int intIndex = 0;
      while (intIndex < Count && _comparerSort.Compare(this[intIndex].Model, tModel) <= 0)
        intIndex++;
      return intIndex;
    }

    /// <summary>
    /// An item's selection changed.
    /// </summary>
    protected virtual void OnItemSelectChanged(TItem item)
    {
    }

    /// <summary>
    /// An item's tick changed.
    /// </summary>
    protected virtual void OnItemCheckChanged(TItem item)
    {
    }

    /// <summary>
    /// An item's edit began (bEditing) or ended.
    /// </summary>
    protected virtual void OnItemEditChanged(TItem item, bool bEditing)
    {
    }

    /// <summary>
    /// Another property of an item changed.
    /// </summary>
    protected virtual void OnItemPropertyChanged(TItem item, string strPropertyName)
    {
    }

    /// <summary>
    /// An item left the list.
    /// </summary>
    protected virtual void OnItemReleased(TItem item)
    {
    }
    #endregion

    #region Overrides
    protected override void InsertItem(int index, TItem item)
    {
      Attach(item);
      base.InsertItem(index, item);
    }

    protected override void SetItem(int index, TItem item)
    {
      Detach(this[index]);
      Attach(item);
      base.SetItem(index, item);
    }

    protected override void RemoveItem(int index)
    {
      TItem item = this[index];
      base.RemoveItem(index);
      Detach(item);
    }

    protected override void ClearItems()
    {
      List<TItem> lstItems = this.ToList();
      base.ClearItems();
      foreach (TItem item in lstItems)
        Detach(item);
    }
    #endregion

    #region Private Functions
    private void Resort()
    {
      if (_comparerSort == null)
        return;

      List<TItem> lstSorted = this.OrderBy(item => item.Model, _comparerSort).ToList();
      for (int intIndex = 0; intIndex < lstSorted.Count; intIndex++)
      {
        int intOld = IndexOf(lstSorted[intIndex]);
        if (intOld != intIndex)
          Move(intOld, intIndex);
      }
    }

    private void Attach(TItem item)
    {
      item.Owner = this;
      item.PropertyChanged += Item_PropertyChanged;
    }

    private void Detach(TItem item)
    {
      item.PropertyChanged -= Item_PropertyChanged;
      if (item.Owner == this)
        item.Owner = null;
      OnItemReleased(item);
    }

    private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      TItem item = (TItem)sender;
      switch (e.PropertyName)
      {
        case "IsSelected":
          OnItemSelectChanged(item);
          break;
        case "IsChecked":
          OnItemCheckChanged(item);
          break;
        case "IsEditing":
          if (item is IEditableItem itemEdit)
            OnItemEditChanged(item, itemEdit.IsEditing);
          break;
        default:
          OnItemPropertyChanged(item, e.PropertyName);
          break;
      }
    }
    #endregion
  }
}
