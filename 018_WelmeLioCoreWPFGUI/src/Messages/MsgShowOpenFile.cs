namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks the user for a file to open.
  /// </summary>
  public class MsgShowOpenFile : MsgShowFileDialog
  {
    public MsgShowOpenFile()
    {
      CheckFileExists = true;
    }
  }
}
