/*
 * Answers the application-wide messages that view models send to the application zone. Each of the
 * eleven message types is registered on the application zone's mediator, with this bootstrapper as
 * recipient, and routed to a matching AreaMessageHandlers method. RegisterServices calls this
 * right after registering the view manager. During Boot, the handlers are therefore in place
 * before the views, the scopes and StartApplication run.
 */
using WelmeLio.ApplicationCore.WPF.Areas;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF
{
  public abstract partial class BootStrapWPF
  {
    #region Areas
    /// <summary>
    /// The application zone answers the messages view models send it.
    /// </summary>
    partial void RegisterAreaHandlers()
    {
      ZoneApplication.Current.Mediator.Register<MsgShowMessage>(this, AreaMessageHandlers.ShowMessage);
      ZoneApplication.Current.Mediator.Register<MsgActionConfirmSingle>(this, AreaMessageHandlers.ConfirmSingle);
      ZoneApplication.Current.Mediator.Register<MsgActionConfirmMultiple>(this, AreaMessageHandlers.ConfirmMultiple);
      ZoneApplication.Current.Mediator.Register<MsgShowOpenFile>(this, AreaMessageHandlers.ShowOpenFile);
      ZoneApplication.Current.Mediator.Register<MsgShowSaveFile>(this, AreaMessageHandlers.ShowSaveFile);
      ZoneApplication.Current.Mediator.Register<MsgShowOpenFolder>(this, AreaMessageHandlers.ShowOpenFolder);
      ZoneApplication.Current.Mediator.Register<MsgOpenLink>(this, AreaMessageHandlers.OpenLink);
      ZoneApplication.Current.Mediator.Register<MsgShowAbout>(this, AreaMessageHandlers.ShowAbout);
      // The version and licence manager messages carry no data, so the message type alone selects
      // the handler. The licence check message also carries whether the user asked for the check.
      ZoneApplication.Current.Mediator.Register<MsgShowCheckVersion>(this, AreaMessageHandlers.ShowCheckVersion);
      ZoneApplication.Current.Mediator.Register<MsgShowCheckLicense>(this, AreaMessageHandlers.ShowCheckLicense);
      ZoneApplication.Current.Mediator.Register<MsgShowManageLicenses>(this, AreaMessageHandlers.ShowManageLicenses);
    }
    #endregion
  }
}
