using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
  /// <summary>
  /// A keyed bound model that can be edited in place.
  /// </summary>
  public class ItemEditSync<TKey, T> : ItemSelectSync<TKey, T>, IEditableItem where T : IIdenifiable<TKey>
  {
    #region Data Members
    private bool _bIsEditing = false;
    private bool _bEditCancelled = false;
    #endregion

    #region Constructors
    public ItemEditSync(T tModel) : base(tModel)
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
