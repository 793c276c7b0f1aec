namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
  /// <summary>
  /// Asks for a message to be shown to the user.
  /// </summary>
  public class MsgShowMessage
  {
    /// <summary>
    /// Title of the message.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Text of the message.
    /// </summary>
    public string Message { get; set; } = string.Empty;
  }
}
