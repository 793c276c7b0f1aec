using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace WelmeLio.Core.WPFGUI.Interop
{
  /// <summary>
  /// Changes a window's caption buttons through the Windows API.
  /// </summary>
  public static class IconHelper
  {
    #region Native
    private const int GWL_STYLE = -16;
    private const int WS_MAXIMIZEBOX = 0x10000;
    private const int WS_MINIMIZEBOX = 0x20000;
    private const int WS_SYSMENU = 0x80000;

    [DllImport("user32.dll")]
    private static extern int GetWindowLong(IntPtr hwnd, int intIndex);

    [DllImport("user32.dll")]
    private static extern int SetWindowLong(IntPtr hwnd, int intIndex, int intNewStyle);

    #endregion

    #region Public Functions
    /// <summary>
    /// Removes the window's system menu (its icon and caption buttons).
    /// </summary>
    public static void HideSysMenu(Window window)
    {
      IntPtr hwnd = new WindowInteropHelper(window).Handle;
      if (hwnd == IntPtr.Zero)
        return;

      int intStyle = GetWindowLong(hwnd, GWL_STYLE);
      SetWindowLong(hwnd, GWL_STYLE, intStyle & ~WS_SYSMENU);
    }

    /// <summary>
    /// Removes the minimise and maximise buttons from the window's caption.
    /// </summary>
    public static void HideMinimizeAndMaximizeBoxes(Window window)
    {
      IntPtr hwnd = new WindowInteropHelper(window).Handle;
      if (hwnd == IntPtr.Zero)
        return;

      int intStyle = GetWindowLong(hwnd, GWL_STYLE);
      SetWindowLong(hwnd, GWL_STYLE, intStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
    }
    #endregion
  }
}
