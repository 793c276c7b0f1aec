using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Text.Common;

namespace WelmeLio.Core.WPFGUI.Collection
{
  /// <summary>
  /// A bindable list of an enumeration's values (with their display names) to select from.
  /// </summary>
  public class SelectEnumCollection<T> : BoundItemCollectionSelect<ListEntry<T>, ItemEdit<ListEntry<T>>>
  {
    #region Constructors
    /// <summary>
    /// The list of every value of the enumeration, in its display order.
    /// </summary>
    public SelectEnumCollection() : base(entry => new ItemEdit<ListEntry<T>>(entry))
    {
      Load(Enum<T>.GetDisplayList());
    }
    #endregion
  }
}
