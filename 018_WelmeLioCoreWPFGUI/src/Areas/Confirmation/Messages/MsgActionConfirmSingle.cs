namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
  /// <summary>
  /// Asks the user to confirm an action (yes/no, or yes/no/cancel with ShowCancel); the handler
  /// sets Proceed (yes) and Cancelled (cancel).
  /// </summary>
  public class MsgActionConfirmSingle
  {
    /// <summary>
    /// Title of the question.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The question.
    /// </summary>
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Whether the user may also cancel.
    /// </summary>
    public bool ShowCancel { get; set; }

    /// <summary>
    /// Whether the user agreed.
    /// </summary>
    public bool Proceed { get; set; }

    /// <summary>
    /// Whether the user cancelled.
    /// </summary>
    public bool Cancelled { get; set; }
  }
}
