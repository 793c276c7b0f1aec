namespace WelmeLio.Core.MVVM.Helper
{
  /// <summary>
  /// A bindable flag that also offers its inverse, so a view can bind to either.
  /// </summary>
  public struct InvertableBool
  {
    #region Data Members
    private readonly bool _bValue;
    #endregion

    #region Constructors
    public InvertableBool(bool bValue)
    {
      _bValue = bValue;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The flag.
    /// </summary>
    public bool Value => _bValue;

    /// <summary>
    /// The inverse of the flag.
    /// </summary>
    public bool Inverted => !_bValue;
    #endregion

    #region Operators
    public static implicit operator InvertableBool(bool bValue)
    {
      return new InvertableBool(bValue);
    }

    public static implicit operator bool(InvertableBool invertable)
    {
      return invertable._bValue;
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The flag's text.
    /// </summary>
    public override string ToString()
    {
      return _bValue.ToString();
    }
    #endregion
  }
}
