namespace WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages
{
  /// <summary>
  /// Asks for the version check.
  /// </summary>
  public class MsgShowCheckVersion
  {
  }
}
