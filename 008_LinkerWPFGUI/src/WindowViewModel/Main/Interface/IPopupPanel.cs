using System;

namespace Linker.WPFGUI.WindowViewModel.Main.Interface
{
  /// <summary>
  /// A panel shown in the quick panel area of the main window (quick add, tasks); the main
  /// window disposes the one it replaces.
  /// </summary>
  public interface IPopupPanel : IDisposable
  {
  }
}
