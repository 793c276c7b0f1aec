using WelmeLio.Core.MVVM.Interface;
namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
  /// <summary>
  /// A bound model that can be edited in place.
  /// </summary>
  public class ItemEdit<T> : ItemSelect<T>, IEditableItem
  {
    #region Data Members
    private bool _bIsEditing = false;
    #endregion

    #region Constructors
    public ItemEdit(T tModel) : base(tModel)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Whether the item is being edited; setting false ends the edit and keeps it.
    /// </summary>
    public bool IsEditing
    {
      get { return _bIsEditing; }
      set
      {
        if (_bIsEditing == value)
          return;
        _bIsEditing = value;
        RaisePropertyChanged(nameof(IsEditing));
      }
    }

    /// <summary>
    /// Whether the last edit was cancelled; never, as an edit here only ends by keeping it.
    /// </summary>
    public bool EditCancelled => false;
    #endregion
  }
}
