using Linker.WPFGUI.Interfaces;

namespace Linker.WPFGUI.WindowViewModel.Main.Interface
{
  /// <summary>
  /// A panel shown in the centre of the main window (start page or link list); the main window
  /// hands the current one to its refresh manager.
  /// </summary>
  public interface ICenterPanel : IRefreshable
  {
  }
}
