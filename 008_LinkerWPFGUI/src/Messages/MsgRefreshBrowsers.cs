/*
 * Message with no data; its type alone is the signal.
 */
namespace Linker.WPFGUI.Messages {
  public class MsgRefreshBrowsers {
    #region .  Constructor  .

    public MsgRefreshBrowsers() {

    } 

    #endregion
  }
}
