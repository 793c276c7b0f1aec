// Stand-in for the MSHTML interop assembly. The document's selection. Written from
// its callers alone: a plain interface holding the members 008 calls.

namespace mshtml
{
  /// <summary>
  /// The document's selection.
  /// </summary>
  public interface IHTMLSelectionObject
  {
    /// <summary>
    /// A text range over the selection.
    /// </summary>
    object createRange();
  }
}
