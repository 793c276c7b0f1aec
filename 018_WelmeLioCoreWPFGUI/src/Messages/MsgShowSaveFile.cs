namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks the user for a file to write.
  /// </summary>
  public class MsgShowSaveFile : MsgShowFileDialog
  {
    /// <summary>
    /// Whether choosing an existing file asks before overwriting it.
    /// </summary>
    public bool OverwritePrompt { get; set; } = true;
  }
}
