/*
 * Message asking to open one or more URLs in a browser, with an optional browser identity. Each
 * single-URL constructor wraps its URL in a one-element array, so LinkURLs is always an array.
 * BrowserIdentity stays null when no identity is given.
 */
namespace Linker.WPFGUI.Messages {
  public class MsgOpenBrowserLinks {
    private readonly string _browserIdentity;
    private readonly string[] _strLinkURL;

    public MsgOpenBrowserLinks(string strLinkURL) {
      _strLinkURL = new string[] { strLinkURL };
    }

    public MsgOpenBrowserLinks(string strLinkURL, string browserIdentity) {
      _strLinkURL = new string[] { strLinkURL };
      _browserIdentity = browserIdentity;
    }

    public MsgOpenBrowserLinks(string[] strLinkURLs) {
      // The caller's array is stored by reference, so later changes to it show through LinkURLs.
      _strLinkURL = strLinkURLs;
    }

    public MsgOpenBrowserLinks(string[] strLinkURLs, string browserIdentity) {
      _strLinkURL = strLinkURLs;
      _browserIdentity = browserIdentity;
    }

    public string BrowserIdentity {
      get { return _browserIdentity; }
    }

    public string[] LinkURLs {
      get { return _strLinkURL; }
    }
  }
}
