namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
  /// <summary>
  /// A view model told when its window is activated.
  /// </summary>
  public interface IViewActivation
  {
    /// <summary>
    /// The view model's window was activated.
    /// </summary>
    void ViewActivated();
  }
}
