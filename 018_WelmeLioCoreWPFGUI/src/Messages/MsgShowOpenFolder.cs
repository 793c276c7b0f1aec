namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks the user for a folder; the handler sets Proceed and SelectedPath.
  /// </summary>
  public class MsgShowOpenFolder
  {
    /// <summary>
    /// Text shown in the dialog.
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// The folder proposed, then the folder chosen.
    /// </summary>
    public string SelectedPath { get; set; } = string.Empty;

    /// <summary>
    /// Whether the user chose a folder.
    /// </summary>
    public bool Proceed { get; set; }
  }
}
