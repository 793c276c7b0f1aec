using System;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// The current node of a synchronised tree changed, or an edit of a node began or ended.
  /// </summary>
  public class BoundTreeNodeSyncChangeEventArgs<TKey, T> : EventArgs where T : ITreeItem<TKey>
  {
    #region Constructors
    public BoundTreeNodeSyncChangeEventArgs(BoundTreeLeafSync<TKey, T> item)
    {
      Item = item;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The node concerned (null: none).
    /// </summary>
    public BoundTreeLeafSync<TKey, T> Item { get; }
    #endregion
  }
}
