using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// Handles a change of a tree's current node, or of a node's edit.
  /// </summary>
  public delegate void BoundTreeNodeSyncChangeEventHandler<TKey, T>(BoundTreeRootSync<TKey, T> sender, BoundTreeNodeSyncChangeEventArgs<TKey, T> args) where T : ITreeItem<TKey>;
}
