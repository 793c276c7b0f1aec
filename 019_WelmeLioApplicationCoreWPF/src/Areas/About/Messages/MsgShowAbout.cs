namespace WelmeLio.ApplicationCore.WPF.Areas.About.Messages
{
  /// <summary>
  /// Asks for the about box.
  /// </summary>
  public class MsgShowAbout
  {
  }
}
