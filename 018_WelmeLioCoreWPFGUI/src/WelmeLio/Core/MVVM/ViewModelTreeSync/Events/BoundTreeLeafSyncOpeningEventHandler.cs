using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// Handles the expanding of a tree node.
  /// </summary>
  public delegate void BoundTreeLeafSyncOpeningEventHandler<TKey, T>(BoundTreeRootSync<TKey, T> sender, BoundTreeLeafSyncOpeningEventArgs<TKey, T> args) where T : ITreeItem<TKey>;
}
