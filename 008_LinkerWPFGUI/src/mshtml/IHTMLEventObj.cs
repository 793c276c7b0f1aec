/*
 * COM interop declaration of the MSHTML event object, exposing only srcElement, the IHTMLElement
 * where the event occurred.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    public interface IHTMLEventObj
    {
        [DispId(1001)]
        IHTMLElement srcElement
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1001)]
            get;
        }
    }
}
