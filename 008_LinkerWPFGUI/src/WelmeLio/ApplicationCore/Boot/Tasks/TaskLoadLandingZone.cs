/*
 * Loads the shared document named Shared.linker from the folder given in the message, applies the
 * user settings kept under LandingZone, starts its services and returns it in the reply.
 */
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.ZoneManager;

using Linker.Engine.Document;

using WelmeLio.ApplicationCore.Boot.Interfaces;
using Linker.WPFGUI.Tasks.Messages;

namespace WelmeLio.ApplicationCore.Boot.Tasks
{
  public class TaskLoadLandingZone : IAsynAction<LoadLandingZoneMessage, LoadLandingZoneReply>
  {
    public TaskLoadLandingZone() { }

    public void Initialise(Monitor<LoadLandingZoneMessage, LoadLandingZoneReply> monitor) { }
    public void Execute(Monitor<LoadLandingZoneMessage, LoadLandingZoneReply> monitor)
    {
      IAppFacilitiesService systemHelper = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

      LinkerDocument zone = DocumentMacrosLZ.CheckDocument(System.IO.Path.Combine(monitor.Parameter.FilePath, "Shared.linker"));
      // Settings are applied before StartServices, so services start with the landing-zone
      // settings already in place.
      DocumentMacros.ApplySettings(zone, systemHelper.UserSettings.AddPath("LandingZone"));
      zone.StartServices(false);

      monitor.Result = new LoadLandingZoneReply()
      {
        LandingZone = zone
      };
    }

    public void Abandon() { }
  }
}
