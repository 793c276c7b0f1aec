using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF
{
  /// <summary>
  /// Boot sequence of a WPF application: adds the view manager to the services.
  /// </summary>
  public abstract class BootStrapWPF : BootStrapBase
  {
    #region Boot Steps
    /// <summary>
    /// Registers the view manager that opens the application's windows.
    /// </summary>
    public override void RegisterServices()
    {
      ZoneApplication.Current.Services.RegisterService<IViewManagerService, ViewManagerService>(false);
    }

    /// <summary>
    /// The framework pairs no views of its own; applications register theirs before calling this.
    /// </summary>
    public override void RegisterViews(IViewManagerService viewManager)
    {
    }
    #endregion
  }
}
