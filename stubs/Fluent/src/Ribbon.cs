// Stand-in for the Fluent ribbon library: a tab control whose tabs are the ribbon tabs.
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
      DependencyProperty.Register("Menu", typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null));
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
    /// Raises SelectedTabChanged after the tab selection changes.
    /// </summary>
    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);

      SelectedTabChanged?.Invoke(this, e);
    }
    #endregion
  }
}
