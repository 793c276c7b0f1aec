namespace Linker.WPFGUI.Tasks.Messages
{
  /// <summary>
  /// Asks TaskLoadLandingZone to open (or create) the landing zone document in a folder.
  /// </summary>
  public class LoadLandingZoneMessage
  {
    /// <summary>
    /// The folder holding the landing zone document.
    /// </summary>
    public string FilePath { get; set; }
  }
}
