/*
 * Delegate types for three MSHTML document events: click, context menu and selection change. Each
 * receives the event's IHTMLEventObj as a COM interface. TypeIdentifier, given a scope GUID and a
 * type name, marks each delegate for type equivalence.
 */
namespace mshtml
{
    /// <summary>
    /// The click and context-menu handlers return a bool that is passed back to the event source;
    /// the selection-change handler returns nothing.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onclickEventHandler")]
    public delegate bool HTMLDocumentEvents2_onclickEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    [System.Runtime.InteropServices.TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_oncontextmenuEventHandler")]
    public delegate bool HTMLDocumentEvents2_oncontextmenuEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    [System.Runtime.InteropServices.TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onselectionchangeEventHandler")]
    public delegate void HTMLDocumentEvents2_onselectionchangeEventHandler([System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}
