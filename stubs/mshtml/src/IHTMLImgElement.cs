// Stand-in for the MSHTML interop assembly. An image element. Written from
// its callers alone: a plain interface holding the members 008 calls.

namespace mshtml
{
  /// <summary>
  /// An image element.
  /// </summary>
  public interface IHTMLImgElement
  {
    /// <summary>
    /// The image address.
    /// </summary>
    string src { get; }
  }
}
