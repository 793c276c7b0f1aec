/*
 * Starts the application on the shared WelmeLioApp base, whose boot work comes from the
 * BootStrapLinker returned by CreateBootStrap.
 */
using System.Windows;

using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.WPF;

namespace Linker.WPFGUI
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : WelmeLioApp
  {
    public App() : base() { }

    protected override BootStrapBase CreateBootStrap() { return new BootStrapLinker(); }
  }
}
