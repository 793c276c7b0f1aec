using WelmeLio.ApplicationCore.WPF.Areas;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF
{
  /// <summary>
  /// Boot sequence of a WPF application: adds the view manager to the services and answers the
  /// application-wide messages (message boxes, questions, dialogs, links, about, version,
  /// licences).
  /// </summary>
  public abstract class BootStrapWPF : BootStrapBase
  {
    #region Boot Steps
    /// <summary>
    /// Registers the view manager that opens the application's windows, and the handlers of the
    /// messages the view models send to the application zone.
    /// </summary>
    public override void RegisterServices()
    {
      ZoneApplication.Current.Services.RegisterService<IViewManagerService, ViewManagerService>(false);

      ZoneApplication.Current.Mediator.Register<MsgShowMessage>(this, AreaMessageHandlers.ShowMessage);
      ZoneApplication.Current.Mediator.Register<MsgActionConfirmSingle>(this, AreaMessageHandlers.ConfirmSingle);
      ZoneApplication.Current.Mediator.Register<MsgActionConfirmMultiple>(this, AreaMessageHandlers.ConfirmMultiple);
      ZoneApplication.Current.Mediator.Register<MsgShowOpenFile>(this, AreaMessageHandlers.ShowOpenFile);
      ZoneApplication.Current.Mediator.Register<MsgShowSaveFile>(this, AreaMessageHandlers.ShowSaveFile);
      ZoneApplication.Current.Mediator.Register<MsgShowOpenFolder>(this, AreaMessageHandlers.ShowOpenFolder);
      ZoneApplication.Current.Mediator.Register<MsgOpenLink>(this, AreaMessageHandlers.OpenLink);
      ZoneApplication.Current.Mediator.Register<MsgShowAbout>(this, AreaMessageHandlers.ShowAbout);
      ZoneApplication.Current.Mediator.Register<MsgShowCheckVersion>(this, AreaMessageHandlers.ShowCheckVersion);
      ZoneApplication.Current.Mediator.Register<MsgShowCheckLicense>(this, AreaMessageHandlers.ShowCheckLicense);
      ZoneApplication.Current.Mediator.Register<MsgShowManageLicenses>(this, AreaMessageHandlers.ShowManageLicenses);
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
