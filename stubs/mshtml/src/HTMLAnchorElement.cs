// Stand-in for the MSHTML interop assembly. An anchor element. Written from
// its callers alone: a plain interface holding the members 008 calls.

namespace mshtml
{
  /// <summary>
  /// An anchor element.
  /// </summary>
  public interface HTMLAnchorElement
  {
    /// <summary>
    /// The link target.
    /// </summary>
    string href { get; }
  }
}
