namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
  /// <summary>
  /// A bound model with a tick box (null when undetermined).
  /// </summary>
  public class ItemCheck<T> : ItemEdit<T>
  {
    #region Data Members
    private bool? _bIsChecked = false;
    #endregion

    #region Constructors
    public ItemCheck(T tModel) : base(tModel)
    {
    }
    #endregion

    #region Properties
    /// <summary>
    /// Whether the item is ticked; null when undetermined.
    /// </summary>
    public bool? IsChecked
    {
      get { return _bIsChecked; }
      set
      {
        if (_bIsChecked == value)
          return;
        _bIsChecked = value;
        RaisePropertyChanged(nameof(IsChecked));
      }
    }
    #endregion
  }
}
