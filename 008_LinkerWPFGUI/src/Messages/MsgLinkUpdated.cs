/*
 * Message holding the IDs of links that were updated; the array is kept as passed.
 */
namespace Linker.WPFGUI.Messages {
  public class MsgLinkUpdated {

    public Storage.Contract.Interface.Common.ILinkID[] LinkURLs;


    public MsgLinkUpdated(Storage.Contract.Interface.Common.ILinkID[] linkURLs) {
      LinkURLs = linkURLs;
    }
  }
}
