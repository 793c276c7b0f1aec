using System;
using System.Collections.ObjectModel;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
  /// <summary>
  /// The nodes below a node of a bound tree, in name order; the tree learns of every change.
  /// </summary>
  public class BoundTreeLeafCollectionSync<TKey, T> : ObservableCollection<BoundTreeLeafSync<TKey, T>> where T : ITreeItem<TKey>
  {
    #region Data Members
    private readonly BoundTreeLeafSync<TKey, T> _leafOwner;
    #endregion

    #region Constructors
    internal BoundTreeLeafCollectionSync(BoundTreeLeafSync<TKey, T> leafOwner)
    {
      _leafOwner = leafOwner;
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// The node with the name (compared as the tree compares names), or null.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> Find(string strName)
    {
      return this.FirstOrDefault(leaf => string.Equals(leaf.Name, strName, _leafOwner.Root.NameComparison));
    }

    /// <summary>
    /// Adds a node for a new model named strName, or "strName 2", "strName 3" ... when taken;
    /// returns the node.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> AddNextName(string strName)
    {
      string strTryName = strName;
      for (int intCount = 2; Find(strTryName) != null; intCount++)
        strTryName = string.Format("{0} {1}", strName, intCount);

      return AddModel(_leafOwner.Root.CreateItem(_leafOwner, strTryName));
    }

    /// <summary>
    /// Adds a node for the model at its name position; returns the node.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> AddModel(T tModel)
    {
      BoundTreeLeafSync<TKey, T> leaf = new BoundTreeLeafSync<TKey, T>(_leafOwner.Root, tModel);
      Add(leaf);
      return leaf;
    }

    /// <summary>
    /// Moves the node to its place in name order (after a rename).
    /// </summary>
    public void Reposition(BoundTreeLeafSync<TKey, T> leaf)
    {
      int intOld = IndexOf(leaf);
      if (intOld < 0)
        return;

      int intNew = NamePosition(leaf.Name, leaf);
      if (intNew != intOld)
        Move(intOld, intNew);
    }
    #endregion

    #region Overrides
    protected override void InsertItem(int index, BoundTreeLeafSync<TKey, T> item)
    {
      // Nodes keep name order whatever position is asked for.
      index = NamePosition(item.Name, null);

      item.Parent = _leafOwner;
      base.InsertItem(index, item);
      _leafOwner.Root.OnLeafAdded(item);
    }

    protected override void RemoveItem(int index)
    {
      BoundTreeLeafSync<TKey, T> item = this[index];
      base.RemoveItem(index);
      _leafOwner.Root.OnLeafRemoved(item);
      item.Parent = null;
    }

    protected override void ClearItems()
    {
      BoundTreeLeafSync<TKey, T>[] aItems = this.ToArray();
      base.ClearItems();
      foreach (BoundTreeLeafSync<TKey, T> item in aItems)
      {
        _leafOwner.Root.OnLeafRemoved(item);
        item.Parent = null;
      }
    }

    /// <summary>
    /// Position of a name among the other nodes (leafSkip left out).
    /// </summary>
    private int NamePosition(string strName, BoundTreeLeafSync<TKey, T> leafSkip)
    {
      int intIndex = 0;
      foreach (BoundTreeLeafSync<TKey, T> leaf in this)
      {
        if (leaf == leafSkip)
          continue;
        if (string.Compare(leaf.Name, strName, _leafOwner.Root.NameComparison) > 0)
          break;
        intIndex++;
      }
      return intIndex;
    }

    protected override void SetItem(int index, BoundTreeLeafSync<TKey, T> item)
    {
      RemoveItem(index);
      InsertItem(index, item);
    }
    #endregion
  }
}
