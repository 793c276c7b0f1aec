using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
  /// <summary>
  /// A keyed bound model with a tick box (null when undetermined).
  /// </summary>
  public class ItemCheckSync<TKey, T> : ItemEditSync<TKey, T> where T : IIdenifiable<TKey>
  {
    #region Data Members
    private bool? _bIsChecked = false;
    #endregion

    #region Constructors
    public ItemCheckSync(T tModel) : base(tModel)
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
