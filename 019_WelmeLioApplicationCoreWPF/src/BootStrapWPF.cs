using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF
{
  /// <summary>
  /// Boot sequence of a WPF application: adds the view manager to the services and answers the
  /// application-wide messages (message boxes, questions, dialogs, links, about, version,
  /// licences).
  /// </summary>
  public abstract partial class BootStrapWPF : BootStrapBase
  {
    #region Boot Steps
    /// <summary>
    /// Registers the view manager that opens the application's windows, and the handlers of the
    /// messages the view models send to the application zone.
    /// </summary>
    public override void RegisterServices()
    {
      ZoneApplication.Current.Services.RegisterService<IViewManagerService, ViewManagerService>(false);
      RegisterAreaHandlers();
    }

    /// <summary>
    /// The framework pairs no views of its own; applications register theirs before calling this.
    /// </summary>
    public override void RegisterViews(IViewManagerService viewManager)
    {
    }
    #endregion

    #region Areas
    /// <summary>
    /// Registers the handlers of the application-wide messages (BootStrapWPF.Areas.cs).
    /// </summary>
    partial void RegisterAreaHandlers();
    #endregion
  }
}
