// Stand-in for the Fluent ribbon library: a tab control whose tabs are the ribbon tabs.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
  /// <summary>
  /// Ribbon (stand-in: a tab control with an application menu).
  /// </summary>
  public class Ribbon : TabControl
  {
    #region Dependency Properties
    /// <summary>
    /// Application menu shown beside the tabs.
    /// </summary>
    public static readonly DependencyProperty MenuProperty =
      DependencyProperty.Register("Menu", typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null, OnMenuChanged));
    #endregion

    #region Events
    /// <summary>
    /// Raised when the selected tab changes.
    /// </summary>
    public event SelectionChangedEventHandler SelectedTabChanged;
    #endregion

    #region Properties
    /// <summary>
    /// Application menu shown beside the tabs.
    /// </summary>
    public UIElement Menu
    {
      get { return (UIElement)GetValue(MenuProperty); }
      set { SetValue(MenuProperty, value); }
    }

    /// <summary>
    /// Index of the selected tab.
    /// </summary>
    public int SelectedTabIndex
    {
      get { return SelectedIndex; }
      set { SelectedIndex = value; }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The tabs and the application menu, so the menu inherits the ribbon's data context.
    /// </summary>
    protected override IEnumerator LogicalChildren
    {
      get
      {
        List<object> lstChildren = new List<object>();
        IEnumerator enumBase = base.LogicalChildren;
        while (enumBase != null && enumBase.MoveNext())
          lstChildren.Add(enumBase.Current);
        if (Menu != null)
          lstChildren.Add(Menu);
        return lstChildren.GetEnumerator();
      }
    }

    /// <summary>
    /// Raises SelectedTabChanged after the tab selection changes.
    /// </summary>
    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);

      SelectedTabChanged?.Invoke(this, e);
    }
    #endregion

    #region Private Functions
    private static void OnMenuChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
    {
      Ribbon ribbon = (Ribbon)depObj;
      if (e.OldValue != null)
        ribbon.RemoveLogicalChild(e.OldValue);
      if (e.NewValue != null)
        ribbon.AddLogicalChild(e.NewValue);
    }
    #endregion
  }
}
