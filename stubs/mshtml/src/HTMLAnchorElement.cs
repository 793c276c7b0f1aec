// Stand-in for the MSHTML interop assembly. An anchor element. Called through IDispatch, so only the
// interface id and the DispIds must match MSHTML's.
using System.Runtime.InteropServices;

namespace mshtml
{
  /// <summary>
  /// An anchor element.
  /// </summary>
  [ComImport, Guid("3050F1DA-98B5-11CF-BB82-00AA00BDCE0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface HTMLAnchorElement
  {
    /// <summary>
    /// The link target.
    /// </summary>
    [DispId(0)]
    string href { [return: MarshalAs(UnmanagedType.BStr)] get; }
  }
}
