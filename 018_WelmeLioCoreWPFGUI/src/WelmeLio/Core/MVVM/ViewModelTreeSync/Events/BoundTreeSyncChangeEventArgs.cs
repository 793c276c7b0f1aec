using System;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// A node was added to, updated in or removed from a synchronised tree.
  /// </summary>
  public class BoundTreeSyncChangeEventArgs<TKey, T> : EventArgs where T : ITreeItem<TKey>
  {
    #region Constructors
    public BoundTreeSyncChangeEventArgs(CollectionChangeAction changeAction, BoundTreeLeafSync<TKey, T> item)
    {
      ChangeAction = changeAction;
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// What happened to the node: Add, Update, or Remove|Clear when it (or a node above it) left
    /// the tree.
    /// </summary>
    public CollectionChangeAction ChangeAction { get; }

    /// <summary>
    /// The node concerned (null: none).
    /// </summary>
    public BoundTreeLeafSync<TKey, T> Item { get; }
    #endregion
  }
}
