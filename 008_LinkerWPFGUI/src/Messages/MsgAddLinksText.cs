using Linker.Engine.Exchange.Constant;

namespace Linker.WPFGUI.Messages {
  public class MsgAddLinksText {
    public MsgAddLinksText() {
      // New messages default to reading the text as HTML.
      Disposition = TextDisposition.HTML;
    }

    public string SourceText { get; set; }
    public TextDisposition Disposition { get; set; }
  }
}
