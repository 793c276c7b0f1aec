// Stand-in for the Fluent ribbon library: a menu item whose submenu is the drop-down.
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
  /// <summary>
  /// Ribbon application menu (stand-in: a menu item with a right pane).
  /// </summary>
  public class ApplicationMenu : MenuItem
  {
    #region Dependency Properties
    /// <summary>
    /// Content of the menu's right pane.
    /// </summary>
    public static readonly DependencyProperty RightPaneContentProperty =
      DependencyProperty.Register("RightPaneContent", typeof(object), typeof(ApplicationMenu), new PropertyMetadata(null));
    #endregion

    #region Properties
    /// <summary>
    /// Content of the menu's right pane.
    /// </summary>
    public object RightPaneContent
    {
      get { return GetValue(RightPaneContentProperty); }
      set { SetValue(RightPaneContentProperty, value); }
    }

    /// <summary>
    /// Whether the menu's drop-down is open.
    /// </summary>
    public bool IsDropDownOpen
    {
      get { return IsSubmenuOpen; }
      set { IsSubmenuOpen = value; }
    }
    #endregion
  }
}
