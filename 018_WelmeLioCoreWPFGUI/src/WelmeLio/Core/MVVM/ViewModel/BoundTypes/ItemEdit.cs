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
    private bool _bEditCancelled = false;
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
        if (value)
          _bEditCancelled = false;
        _bIsEditing = value;
        RaisePropertyChanged(nameof(IsEditing));
      }
    }

    /// <summary>
    /// Whether the last edit was cancelled.
    /// </summary>
    public bool EditCancelled => _bEditCancelled;
    #endregion

    #region Public Functions
    /// <summary>
    /// Ends the edit, dropping it.
    /// </summary>
    public void CancelEdit()
    {
      if (!_bIsEditing)
        return;
      _bEditCancelled = true;
      IsEditing = false;
    }
    #endregion
  }
}
