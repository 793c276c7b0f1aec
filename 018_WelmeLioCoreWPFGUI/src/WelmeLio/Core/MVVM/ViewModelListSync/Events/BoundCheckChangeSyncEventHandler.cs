using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  /// <summary>
  /// Handles a tick change in a synchronised list.
  /// </summary>
  public delegate void BoundCheckChangeSyncEventHandler<TKey, T, TItem>(BoundItemCollectionSync<TKey, T, TItem> sender, BoundCheckChangeSyncEventArgs<TKey, T> args)
    where T : IIdenifiable<TKey>
    where TItem : ItemSelectSync<TKey, T>;
}
