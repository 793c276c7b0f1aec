using System;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Events
{
  /// <summary>
  /// A node of a synchronised tree is being expanded.
  /// </summary>
  public class BoundTreeLeafSyncOpeningEventArgs<TKey, T> : EventArgs where T : ITreeItem<TKey>
  {
    #region Constructors
    public BoundTreeLeafSyncOpeningEventArgs(BoundTreeLeafSync<TKey, T> item)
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
