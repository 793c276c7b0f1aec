// Stand-in for the MSHTML interop assembly. A range of the document's text. Written from
// its callers alone: a plain interface holding the members 008 calls.

namespace mshtml
{
  /// <summary>
  /// A range of the document's text.
  /// </summary>
  public interface IHTMLTxtRange
  {
    /// <summary>
    /// The range as markup.
    /// </summary>
    string htmlText { get; }

    /// <summary>
    /// The range as plain text.
    /// </summary>
    string text { get; }
  }
}
