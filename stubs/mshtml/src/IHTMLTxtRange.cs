// Stand-in for the MSHTML interop assembly. A range of the document's text. Called through IDispatch, so only the
// interface id and the DispIds must match MSHTML's.
using System.Runtime.InteropServices;

namespace mshtml
{
  /// <summary>
  /// A range of the document's text.
  /// </summary>
  [ComImport, Guid("3050F220-98B5-11CF-BB82-00AA00BDCE0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLTxtRange
  {
    /// <summary>
    /// The range as markup.
    /// </summary>
    [DispId(1003)]
    string htmlText { [return: MarshalAs(UnmanagedType.BStr)] get; }

    /// <summary>
    /// The range as plain text.
    /// </summary>
    [DispId(1004)]
    string text { [return: MarshalAs(UnmanagedType.BStr)] get; }
  }
}
