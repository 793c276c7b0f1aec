// Stand-in for the MSHTML interop assembly. An image element. Called through IDispatch, so only the
// interface id and the DispIds must match MSHTML's.
using System.Runtime.InteropServices;

namespace mshtml
{
  /// <summary>
  /// An image element.
  /// </summary>
  [ComImport, Guid("3050F240-98B5-11CF-BB82-00AA00BDCE0B")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLImgElement
  {
    /// <summary>
    /// The image address.
    /// </summary>
    [DispId(-2147415111)]
    string src { [return: MarshalAs(UnmanagedType.BStr)] get; }
  }
}
