// Stand-in for the Fluent ribbon library: a menu item whose submenu is the drop-down.
using System.Collections;
using System.Collections.Generic;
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
      DependencyProperty.Register("RightPaneContent", typeof(object), typeof(ApplicationMenu), new PropertyMetadata(null, OnRightPaneContentChanged));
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

    #region Overrides
    /// <summary>
    /// The menu items and the right pane, so the pane inherits the menu's data context.
    /// </summary>
    protected override IEnumerator LogicalChildren
    {
      get
      {
        List<object> lstChildren = new List<object>();
        IEnumerator enumBase = base.LogicalChildren;
        while (enumBase != null && enumBase.MoveNext())
          lstChildren.Add(enumBase.Current);
        if (RightPaneContent != null)
          lstChildren.Add(RightPaneContent);
        return lstChildren.GetEnumerator();
      }
    }
    #endregion

    #region Private Functions
    private static void OnRightPaneContentChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
    {
      ApplicationMenu menu = (ApplicationMenu)depObj;
      if (e.OldValue != null)
        menu.RemoveLogicalChild(e.OldValue);
      if (e.NewValue != null)
        menu.AddLogicalChild(e.NewValue);
    }
    #endregion
  }
}
