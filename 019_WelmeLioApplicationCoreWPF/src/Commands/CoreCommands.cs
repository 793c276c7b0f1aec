using System.Windows.Input;

namespace WelmeLio.ApplicationCore.WPF.Commands
{
  /// <summary>
  /// Routed commands shared by every application of the framework.
  /// </summary>
  public static class CoreCommands
  {
    #region Application
    /// <summary>
    /// Shows the options.
    /// </summary>
    public static readonly RoutedUICommand Options = new RoutedUICommand("Options", "Options", typeof(CoreCommands));

    /// <summary>
    /// Shows the about box.
    /// </summary>
    public static readonly RoutedUICommand About = new RoutedUICommand("About", "About", typeof(CoreCommands));

    /// <summary>
    /// Checks the licence.
    /// </summary>
    public static readonly RoutedUICommand CheckLicense = new RoutedUICommand("Check Licence", "CheckLicense", typeof(CoreCommands));

    /// <summary>
    /// Checks for a newer version.
    /// </summary>
    public static readonly RoutedUICommand CheckVersion = new RoutedUICommand("Check Version", "CheckVersion", typeof(CoreCommands));

    /// <summary>
    /// Shows the licence manager.
    /// </summary>
    public static readonly RoutedUICommand ManageLicenses = new RoutedUICommand("Manage Licences", "ManageLicenses", typeof(CoreCommands));

    /// <summary>
    /// Ends the application.
    /// </summary>
    public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit", "Exit", typeof(CoreCommands),
      new InputGestureCollection { new KeyGesture(Key.F4, ModifierKeys.Alt) });
    #endregion

    #region Lists
    /// <summary>
    /// Selects every item of a list.
    /// </summary>
    public static readonly RoutedUICommand SelectAll = new RoutedUICommand("Select All", "SelectAll", typeof(CoreCommands));

    /// <summary>
    /// Clears the selection of a list.
    /// </summary>
    public static readonly RoutedUICommand SelectNone = new RoutedUICommand("Select None", "SelectNone", typeof(CoreCommands));

    /// <summary>
    /// Ticks every item of a list.
    /// </summary>
    public static readonly RoutedUICommand CheckAll = new RoutedUICommand("Check All", "CheckAll", typeof(CoreCommands));

    /// <summary>
    /// Ticks the selected items of a list.
    /// </summary>
    public static readonly RoutedUICommand CheckSelected = new RoutedUICommand("Check Selected", "CheckSelected", typeof(CoreCommands));
    #endregion
  }
}
