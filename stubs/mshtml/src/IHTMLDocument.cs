// Stand-in for the MSHTML interop assembly. The base document interface (its members are not called). Called through IDispatch, so only the
// interface id and the DispIds must match MSHTML's.
using System.Runtime.InteropServices;

namespace mshtml
{
  /// <summary>
  /// The base document interface (its members are not called).
  /// </summary>
  [ComImport, Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
  [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
  public interface IHTMLDocument
  {
  }
}
