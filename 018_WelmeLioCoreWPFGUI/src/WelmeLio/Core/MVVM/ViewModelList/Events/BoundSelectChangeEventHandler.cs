using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Events
{
  /// <summary>
  /// Handles a selection change in a bound list.
  /// </summary>
  public delegate void BoundSelectChangeEventHandler<T, TItem>(BoundItemCollection<T, TItem> sender, BoundSelectChangeEventArgs<T> args) where TItem : ItemSelect<T>;
}
