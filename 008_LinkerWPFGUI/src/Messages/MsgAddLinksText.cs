using Linker.Engine.Exchange.Constant;

namespace Linker.WPFGUI.Messages {
  public class MsgAddLinksText {
    public MsgAddLinksText() {
      // New messages default to updating online links.
      Disposition = TextDisposition.HTML;
    }

    public string SourceText { get; set; }
    public TextDisposition Disposition { get; set; }
  }
}
