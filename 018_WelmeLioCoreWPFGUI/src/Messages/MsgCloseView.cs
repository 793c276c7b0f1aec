namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// A view model asks its window to close with the dialog result.
  /// </summary>
  public class MsgCloseView
  {
    public MsgCloseView(bool? bResult)
    {
      Result = bResult;
    }

    /// <summary>
    /// The dialog result the window closes with.
    /// </summary>
    public bool? Result { get; }
  }
}
