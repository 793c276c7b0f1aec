using System.ComponentModel;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
  /// <summary>
  /// A model bound into a list, with its selection state.
  /// </summary>
  public class ItemSelect<T> : INotifyPropertyChanged
  {
    #region Data Members
    private readonly T _tModel;
    private bool _bIsSelected = false;
    #endregion

    #region Events
    /// <summary>
    /// Raised when a bound property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Constructors
    public ItemSelect(T tModel)
    {
      _tModel = tModel;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The bound model.
    /// </summary>
    public T Model => _tModel;

    /// <summary>
    /// Whether the item is selected in its list.
    /// </summary>
    public bool IsSelected
    {
      get { return _bIsSelected; }
      set
      {
        if (_bIsSelected == value)
          return;
        _bIsSelected = value;
        RaisePropertyChanged(nameof(IsSelected));
      }
    }

    /// <summary>
    /// The list holding the item, or null.
    /// </summary>
    public object Owner { get; internal set; }
    #endregion

    #region Public Functions
    /// <summary>
    /// The list holding the item, when it is of the type asked for.
    /// </summary>
    public TOwner LocalOwner<TOwner>() where TOwner : class
    {
      return Owner as TOwner;
    }

    /// <summary>
    /// Raises PropertyChanged for the named property.
    /// </summary>
    public void RaisePropertyChanged(string strPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
    }

    /// <summary>
    /// The model's text.
    /// </summary>
    public override string ToString()
    {
      return _tModel?.ToString() ?? string.Empty;
    }
    #endregion
  }
}
