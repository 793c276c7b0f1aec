using System;

namespace WelmeLio.Core.MVVM.ViewModel.Events
{
  /// <summary>
  /// A property of an item of a bound list changed.
  /// </summary>
  public class ItemPropertyChangedEventArgs<T, TItem> : EventArgs
  {
    #region Constructors
    public ItemPropertyChangedEventArgs(TItem viewModel, string strPropertyName)
    {
      ViewModel = viewModel;
      PropertyName = strPropertyName;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The item that changed.
    /// </summary>
    public TItem ViewModel { get; }

    /// <summary>
    /// Name of the property that changed.
    /// </summary>
    public string PropertyName { get; }
    #endregion
  }
}
