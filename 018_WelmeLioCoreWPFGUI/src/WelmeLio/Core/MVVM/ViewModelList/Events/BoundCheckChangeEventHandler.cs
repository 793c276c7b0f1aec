using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  /// <summary>
  /// Handles a tick change in a bound list.
  /// </summary>
  public delegate void BoundCheckChangeEventHandler<T, TItem>(BoundItemCollection<T, TItem> sender, BoundCheckChangeEventArgs<T> args) where TItem : ItemSelect<T>;
}
