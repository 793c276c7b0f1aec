using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces
{
  /// <summary>
  /// A view that holds a view model.
  /// </summary>
  public interface IViewModelContainer
  {
    /// <summary>
    /// The view model of the view, or null.
    /// </summary>
    BaseViewModel LocalViewModel { get; }
  }
}
