using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// Handles a node added to, updated in or removed from a tree.
  /// </summary>
  public delegate void BoundTreeSyncChangeEventHandler<TKey, T>(BoundTreeRootSync<TKey, T> sender, BoundTreeSyncChangeEventArgs<TKey, T> args) where T : ITreeItem<TKey>;
}
