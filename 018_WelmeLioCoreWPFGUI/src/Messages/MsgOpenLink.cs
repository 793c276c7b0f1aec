namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks for a web address to be opened in the browser.
  /// </summary>
  public class MsgOpenLink
  {
    public MsgOpenLink(string strLink)
    {
      Link = strLink;
    }

    /// <summary>
    /// The address to open.
    /// </summary>
    public string Link { get; }
  }
}
