using System;
using System.Windows;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.WPF.SettingsSpecialised
{
  /// <summary>
  /// A window's place and size, kept in a setting branch.
  /// </summary>
  public class WindowPosition
  {
    #region Constants
    private const string LEFT = "Left";
    private const string TOP = "Top";
    private const string WIDTH = "Width";
    private const string HEIGHT = "Height";
    private const string STATE = "State";
    #endregion

    #region Data Members
    private readonly Setting _setting;
    #endregion

    #region Constructors
    /// <summary>
    /// Position kept in the setting branch.
    /// </summary>
    public WindowPosition(Setting setting)
    {
      _setting = setting ?? throw new ArgumentNullException(nameof(setting));
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Places the window as saved; a saved place no longer on the screen is not used, nor a
    /// minimised state.
    /// </summary>
    public void SettingsToWindow(Window window)
    {
      double dblWidth = _setting.GetValue<double>(WIDTH, double.NaN);
      double dblHeight = _setting.GetValue<double>(HEIGHT, double.NaN);
      if (dblWidth > 0 && dblHeight > 0)
      {
        window.Width = Math.Min(dblWidth, SystemParameters.VirtualScreenWidth);
        window.Height = Math.Min(dblHeight, SystemParameters.VirtualScreenHeight);
      }

      double dblLeft = _setting.GetValue<double>(LEFT, double.NaN);
      double dblTop = _setting.GetValue<double>(TOP, double.NaN);
      if (!double.IsNaN(dblLeft) && !double.IsNaN(dblTop) && IsOnScreen(dblLeft, dblTop))
      {
        window.WindowStartupLocation = WindowStartupLocation.Manual;
        window.Left = dblLeft;
        window.Top = dblTop;
      }

      if (_setting.GetValue<WindowState>(STATE, WindowState.Normal) == WindowState.Maximized)
        window.WindowState = WindowState.Maximized;
    }

    /// <summary>
    /// Saves the window's place and size (those it has when not maximised) and whether it is
    /// maximised.
    /// </summary>
    public void WindowToSettings(Window window)
    {
      Rect rectBounds = window.WindowState == WindowState.Normal
        ? new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight)
        : window.RestoreBounds;

      if (!rectBounds.IsEmpty && rectBounds.Width > 0 && rectBounds.Height > 0)
      {
        _setting.SetValue<double>(LEFT, rectBounds.Left);
        _setting.SetValue<double>(TOP, rectBounds.Top);
        _setting.SetValue<double>(WIDTH, rectBounds.Width);
        _setting.SetValue<double>(HEIGHT, rectBounds.Height);
      }
      _setting.SetValue<WindowState>(STATE, window.WindowState == WindowState.Maximized ? WindowState.Maximized : WindowState.Normal);
    }
    #endregion

    #region Private Functions
    private static bool IsOnScreen(double dblLeft, double dblTop)
    {
      return dblLeft >= SystemParameters.VirtualScreenLeft
        && dblTop >= SystemParameters.VirtualScreenTop
        && dblLeft < SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth
        && dblTop < SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
    }
    #endregion
  }
}
