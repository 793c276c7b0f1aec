// Stand-in for the Fluent ribbon library: a plain WPF window in place of the ribbon window.
using System.Windows;

namespace Fluent
{
  /// <summary>
  /// Window that holds a ribbon (stand-in: a plain WPF window).
  /// </summary>
  public class RibbonWindow : Window
  {
  }
}
