/*
 * COM interop declaration of the MSHTML element interface, limited to the tag name, the parent
 * element, and the outer HTML and text. Strings cross as BSTRs and element results as COM
 * interface pointers. The Guid and TypeIdentifier let the runtime treat it as equivalent to other
 * declarations of the same interface.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    public interface IHTMLElement
    {
        [DispId(-2147417108)]
        string tagName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147417108)]
            get;
        }

        /// <summary>
        /// Returns another IHTMLElement, so callers can walk upward from an element such as an
        /// event's srcElement.
        /// </summary>
        [DispId(-2147418104)]
        IHTMLElement parentElement
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147418104)]
            get;
        }

        [DispId(-2147417084)]
        string outerHTML
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147417084)]
            get;
            // outerHTML and outerText both have setters as well as getters; the assigned value is
            // marshalled in as a BSTR.
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147417084)]
            set;
        }

        [DispId(-2147417083)]
        string outerText
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147417083)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(-2147417083)]
            set;
        }
    }
}
