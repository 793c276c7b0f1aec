using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
  /// <summary>
  /// The top node of a bound tree of keyed models, kept in step with storage: finds nodes by key
  /// and path, and reports the current node, edits and changes.
  /// </summary>
  public abstract class BoundTreeRootSync<TKey, T> : BoundTreeLeafSync<TKey, T> where T : ITreeItem<TKey>
  {
    #region Data Members
    private readonly StringComparison _comparisonName;
    private readonly Dictionary<TKey, BoundTreeLeafSync<TKey, T>> _dicLeaves = new Dictionary<TKey, BoundTreeLeafSync<TKey, T>>();
    private BoundTreeLeafSync<TKey, T> _leafSelected = null;
    #endregion

    #region Events
    /// <summary>
    /// Raised when a node is added, updated or removed.
    /// </summary>
    public event BoundTreeSyncChangeEventHandler<TKey, T> TreeChanged;

    /// <summary>
    /// Raised when a node is being expanded.
    /// </summary>
    public event BoundTreeLeafSyncOpeningEventHandler<TKey, T> TreeLeafOpening;

    /// <summary>
    /// Raised when the current node changes (to null when none is current).
    /// </summary>
    public event BoundTreeNodeSyncChangeEventHandler<TKey, T> CurrentNodeChanged;

    /// <summary>
    /// Raised when a node's edit begins.
    /// </summary>
    public event BoundTreeNodeSyncChangeEventHandler<TKey, T> BeginEdit;

    /// <summary>
    /// Raised when a node's edit ends.
    /// </summary>
    public event BoundTreeNodeSyncChangeEventHandler<TKey, T> EndEdit;
    #endregion

    #region Constructors
    /// <summary>
    /// A tree under the top model, comparing names with comparisonName.
    /// </summary>
    protected BoundTreeRootSync(T tRootModel, StringComparison comparisonName) : base(null, tRootModel)
    {
      _comparisonName = comparisonName;
      _dicLeaves[tRootModel.ID] = this;
    }
    #endregion

    #region Properties
    /// <summary>
    /// How node names are compared.
    /// </summary>
    public StringComparison NameComparison => _comparisonName;

    /// <summary>
    /// The current node, or null.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> SelectedNode => _leafSelected;
    #endregion

    #region Abstract
    /// <summary>
    /// Creates the model of a new node named strName under the parent node.
    /// </summary>
    public abstract T CreateItem(BoundTreeLeafSync<TKey, T> treeLeafParent, string strName);

    /// <summary>
    /// Whether the key is the empty key of a model not yet stored.
    /// </summary>
    public abstract bool IsEmptyIdentity(TKey identity);
    #endregion

    #region Public Functions - Content
    /// <summary>
    /// Adds the models below their parents (the top node when the parent is unknown); models
    /// already held are updated with actUpdate(source, held) when one is given, and moved when
    /// their parent changed.
    /// </summary>
    public void Load(IEnumerable<T> enumModels, Action<T, T> actUpdate)
    {
      if (enumModels == null)
        return;

      List<T> lstPending = new List<T>();
      foreach (T tModel in enumModels)
      {
        BoundTreeLeafSync<TKey, T> leafHeld = LocateID(tModel.ID);
        if (leafHeld == null)
        {
          lstPending.Add(tModel);
          continue;
        }

        string strNameOld = leafHeld.Name;
        if (actUpdate != null)
          actUpdate(tModel, leafHeld.Model);
        TreeChanged?.Invoke(this, new BoundTreeSyncChangeEventArgs<TKey, T>(CollectionChangeAction.Update, leafHeld));
        if (leafHeld == this)
          continue;

        // A node whose parent changed moves, with the nodes below it; a renamed node takes its
        // place in name order.
        BoundTreeLeafSync<TKey, T> leafParent = LocateID(leafHeld.Model.ParentID);
        if (leafParent != null && leafParent != leafHeld.Parent && !leafHeld.AllSubItems().Contains(leafParent))
          MoveLeaf(leafHeld, leafParent);
        else if (!string.Equals(strNameOld, leafHeld.Name, StringComparison.Ordinal))
          leafHeld.Parent.Children.Reposition(leafHeld);
      }

      // Parents may come after their children: add in rounds until no more can be placed.
      while (lstPending.Count > 0)
      {
        List<T> lstPlaced = lstPending.Where(tModel => LocateID(tModel.ParentID) != null).ToList();
        if (lstPlaced.Count == 0)
        {
          // The parents of the rest are unknown: they go below the top node.
          foreach (T tModel in lstPending)
            Children.AddModel(tModel);
          break;
        }

        foreach (T tModel in lstPlaced)
        {
          LocateID(tModel.ParentID).Children.AddModel(tModel);
          lstPending.Remove(tModel);
        }
      }
    }

    /// <summary>
    /// Removes the model's node with the nodes below it.
    /// </summary>
    public bool Remove(T tModel)
    {
      BoundTreeLeafSync<TKey, T> leaf = tModel == null ? null : LocateID(tModel.ID);
      if (leaf == null || leaf == this)
        return false;
      return leaf.Parent.Children.Remove(leaf);
    }

    /// <summary>
    /// Removes the nodes with the keys, with the nodes below them.
    /// </summary>
    public void Remove(IEnumerable<TKey> enumKeys)
    {
      if (enumKeys == null)
        return;

      foreach (TKey key in enumKeys.ToList())
      {
        BoundTreeLeafSync<TKey, T> leaf = LocateID(key);
        if (leaf != null && leaf != this)
          leaf.Parent.Children.Remove(leaf);
      }
    }

    /// <summary>
    /// Removes every stored node whose key is not listed; nothing when the list is null. Nodes
    /// not yet stored (empty key) stay.
    /// </summary>
    public void RemoveNot(IEnumerable<TKey> enumKeys)
    {
      if (enumKeys == null)
        return;

      HashSet<TKey> setKeep = new HashSet<TKey>(enumKeys);
      foreach (BoundTreeLeafSync<TKey, T> leaf in AllSubItems().ToList())
      {
        if (leaf.Parent != null && !IsEmptyIdentity(leaf.ID) && !setKeep.Contains(leaf.ID))
          leaf.Parent.Children.Remove(leaf);
      }
    }
    #endregion

    #region Public Functions - Navigation
    /// <summary>
    /// The node with the key, or null.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> LocateID(TKey key)
    {
      if (key == null)
        return null;
      _dicLeaves.TryGetValue(key, out BoundTreeLeafSync<TKey, T> leaf);
      return leaf;
    }

    /// <summary>
    /// The node at the path below the top node ("a/b"; the top node for an empty path), or
    /// null; with bSelect the nodes above are expanded and the node becomes current.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> GotoPath(string strPath, bool bSelect)
    {
      BoundTreeLeafSync<TKey, T> leaf = FollowPath(strPath, out bool bComplete);
      if (!bComplete)
        return null;

      if (bSelect)
        ShowLeaf(leaf);
      return leaf;
    }

    /// <summary>
    /// The deepest node along the path that exists (the top node when none does).
    /// </summary>
    public BoundTreeLeafSync<TKey, T> GotoBestPath(string strPath)
    {
      return FollowPath(strPath, out bool _);
    }

    /// <summary>
    /// Expands the nodes of the first intLayers levels (1: the top node only).
    /// </summary>
    public void ExpandFirstLayers(int intLayers)
    {
      if (intLayers <= 0)
        return;

      IsExpanded = true;
      foreach (BoundTreeLeafSync<TKey, T> leaf in AllSubItems().ToList())
      {
        if (leaf.Depth < intLayers)
          leaf.IsExpanded = true;
      }
    }

    /// <summary>
    /// Ends every edit in the tree.
    /// </summary>
    public void StopEdit()
    {
      if (IsEditing)
        IsEditing = false;
      foreach (BoundTreeLeafSync<TKey, T> leaf in AllSubItems().Where(leaf => leaf.IsEditing).ToList())
        leaf.IsEditing = false;
    }
    #endregion

    #region Internal Functions
    internal void OnLeafAdded(BoundTreeLeafSync<TKey, T> leaf)
    {
      if (!IsEmptyIdentity(leaf.ID))
        _dicLeaves[leaf.ID] = leaf;
      TreeChanged?.Invoke(this, new BoundTreeSyncChangeEventArgs<TKey, T>(CollectionChangeAction.Add, leaf));

      // A node brought back with nodes below it (a move) indexes them again.
      foreach (BoundTreeLeafSync<TKey, T> leafSub in leaf.AllSubItems())
      {
        if (!IsEmptyIdentity(leafSub.ID))
          _dicLeaves[leafSub.ID] = leafSub;
      }
    }

    internal void OnLeafRemoved(BoundTreeLeafSync<TKey, T> leaf)
    {
      foreach (BoundTreeLeafSync<TKey, T> leafGone in new[] { leaf }.Concat(leaf.AllSubItems()))
      {
        if (leafGone.ID != null && _dicLeaves.TryGetValue(leafGone.ID, out BoundTreeLeafSync<TKey, T> leafHeld) && leafHeld == leafGone)
          _dicLeaves.Remove(leafGone.ID);

        if (leafGone == _leafSelected)
        {
          _leafSelected.SetSelected(false);
          _leafSelected = null;
          CurrentNodeChanged?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, T>(null));
        }

        TreeChanged?.Invoke(this, new BoundTreeSyncChangeEventArgs<TKey, T>(CollectionChangeAction.Remove | CollectionChangeAction.Clear, leafGone));
      }
    }

    internal void OnLeafSelected(BoundTreeLeafSync<TKey, T> leaf, bool bSelected)
    {
      if (bSelected)
      {
        if (_leafSelected == leaf)
          return;
        _leafSelected?.SetSelected(false);
        _leafSelected = leaf;
      }
      else
      {
        if (_leafSelected != leaf)
          return;
        _leafSelected = null;
      }
      CurrentNodeChanged?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, T>(_leafSelected));
    }

    internal void OnLeafOpening(BoundTreeLeafSync<TKey, T> leaf)
    {
      TreeLeafOpening?.Invoke(this, new BoundTreeLeafSyncOpeningEventArgs<TKey, T>(leaf));
    }

    internal void OnLeafEditing(BoundTreeLeafSync<TKey, T> leaf, bool bEditing)
    {
      if (bEditing)
        BeginEdit?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, T>(leaf));
      else
        EndEdit?.Invoke(this, new BoundTreeNodeSyncChangeEventArgs<TKey, T>(leaf));
    }

    internal void ReIndex(BoundTreeLeafSync<TKey, T> leaf, TKey keyOld)
    {
      if (keyOld != null && _dicLeaves.TryGetValue(keyOld, out BoundTreeLeafSync<TKey, T> leafHeld) && leafHeld == leaf)
        _dicLeaves.Remove(keyOld);
      if (!IsEmptyIdentity(leaf.ID))
        _dicLeaves[leaf.ID] = leaf;
    }
    #endregion

    #region Private Functions
    private BoundTreeLeafSync<TKey, T> FollowPath(string strPath, out bool bComplete)
    {
      BoundTreeLeafSync<TKey, T> leaf = this;
      bComplete = true;

      string[] astrNames = (strPath ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
      foreach (string strName in astrNames)
      {
        BoundTreeLeafSync<TKey, T> leafChild = leaf.Children.Find(strName.Trim());
        if (leafChild == null)
        {
          bComplete = false;
          break;
        }
        leaf = leafChild;
      }
      return leaf;
    }

    private void ShowLeaf(BoundTreeLeafSync<TKey, T> leaf)
    {
      for (BoundTreeLeafSync<TKey, T> leafAbove = leaf.Parent; leafAbove != null; leafAbove = leafAbove.Parent)
        leafAbove.IsExpanded = true;
      leaf.IsSelected = true;
    }

    private void MoveLeaf(BoundTreeLeafSync<TKey, T> leaf, BoundTreeLeafSync<TKey, T> leafParent)
    {
      bool bSelected = leaf == _leafSelected;
      leaf.Parent.Children.Remove(leaf);
      leafParent.Children.Add(leaf);
      if (bSelected)
        leaf.IsSelected = true;
    }
    #endregion
  }
}
