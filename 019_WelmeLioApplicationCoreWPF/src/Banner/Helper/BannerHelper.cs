using System.Windows;
using System.Windows.Controls;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.Banner.Helper
{
  /// <summary>
  /// Shows banner messages on banner windows.
  /// </summary>
  public static class BannerHelper
  {
    #region Constants
    /// <summary>
    /// Name of the items control that holds a window's banners.
    /// </summary>
    public const string BANNER_STACK_NAME = "tStack";
    #endregion

    #region Public Functions
    /// <summary>
    /// Replaces the window's banner with the message; an empty message removes the banner.
    /// </summary>
    public static void UpdateBannerMessage(IBannerWindow bannerWindow, string strMessage)
    {
      FrameworkElement element = bannerWindow as FrameworkElement;
      ItemsControl itemsBanner = element?.FindName(BANNER_STACK_NAME) as ItemsControl;
      if (itemsBanner == null)
        return;

      itemsBanner.Items.Clear();
      if (!string.IsNullOrEmpty(strMessage))
        itemsBanner.Items.Add(new TextBlock { Text = strMessage, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) });
    }
    #endregion
  }
}
