namespace mshtml
{
    /// <summary>
    /// Document events the browser panels hook; the handlers are the delegates in IHTMLEventHandlers.
    /// </summary>
    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_onclickEventHandler onclick;

        event HTMLDocumentEvents2_oncontextmenuEventHandler oncontextmenu;

        event HTMLDocumentEvents2_onselectionchangeEventHandler onselectionchange;
    }
}
