namespace WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages
{
  /// <summary>
  /// Asks for the licence manager.
  /// </summary>
  public class MsgShowManageLicenses
  {
  }
}
