using Linker.Engine.Document;

namespace Linker.WPFGUI.Tasks.Messages
{
  /// <summary>
  /// The landing zone document TaskLoadLandingZone opened and started.
  /// </summary>
  public class LoadLandingZoneReply
  {
    /// <summary>
    /// The opened landing zone document.
    /// </summary>
    public LinkerDocument LandingZone { get; set; }
  }
}
