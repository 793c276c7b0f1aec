// Stand-in for the MSHTML interop assembly. The base document interface (its members are not called). Written from
// its callers alone: a plain interface holding the members 008 calls.

namespace mshtml
{
  /// <summary>
  /// The base document interface (its members are not called).
  /// </summary>
  public interface IHTMLDocument
  {
  }
}
