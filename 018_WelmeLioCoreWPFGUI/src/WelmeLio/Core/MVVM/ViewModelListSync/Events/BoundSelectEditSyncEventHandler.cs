using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;

namespace WelmeLio.Core.MVVM.ViewModelListSync.Events
{
  /// <summary>
  /// Handles the start or end of an edit in a synchronised list.
  /// </summary>
  public delegate void BoundSelectEditSyncEventHandler<TKey, T, TItem>(BoundItemCollectionSync<TKey, T, TItem> sender, BoundSelectEditSyncEventArgs<TKey, T> args)
    where T : IIdenifiable<TKey>
    where TItem : ItemSelectSync<TKey, T>;
}
