/*
 * Message carrying a set of DisplayElements flags, which can be replaced after construction.
 */
using Linker.Engine.Constant;

namespace Linker.WPFGUI.Messages {
  public class MsgRefreshView {


    public MsgRefreshView(DisplayElements displayElements) {
      Elements = displayElements;
    }

    public DisplayElements Elements { get; set; }
  }
}
