// Stand-in for the MSHTML interop assembly. The document's selection. Called through IDispatch, so only the
// interface id and the DispIds must match MSHTML's.
using System.Runtime.InteropServices;

namespace mshtml
{
  /// <summary>
  /// The document's selection.
  /// </summary>
  [ComImport, Guid("3050F25A-98B5-11CF-BB82-00AA00BDCE0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLSelectionObject
  {
    /// <summary>
    /// A text range over the selection.
    /// </summary>
    [DispId(1001)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    object createRange();
  }
}
