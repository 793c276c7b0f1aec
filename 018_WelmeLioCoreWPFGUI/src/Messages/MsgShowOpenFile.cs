namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks the user for a file (or files, with Multiselect) to open.
  /// </summary>
  public class MsgShowOpenFile : MsgShowFileDialog
  {
    public MsgShowOpenFile()
    {
      CheckFileExists = true;
    }

    /// <summary>
    /// Whether several files may be chosen.
    /// </summary>
    public bool Multiselect { get; set; }

    /// <summary>
    /// The files chosen.
    /// </summary>
    public string[] FileNames { get; set; } = new string[0];
  }
}
