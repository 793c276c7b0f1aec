using System.Collections;

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
  /// <summary>
  /// Asks the user to confirm an action on several items, listed with the question; the handler
  /// sets Proceed.
  /// </summary>
  public class MsgActionConfirmMultiple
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
    /// The items the action concerns (listed by their text).
    /// </summary>
    public IEnumerable Items { get; set; }

    /// <summary>
    /// Whether the user agreed.
    /// </summary>
    public bool Proceed { get; set; }
  }
}
