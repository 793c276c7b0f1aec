/*
 * Wraps several parsed pieces in one HTML page written through the display processor's writer.
 * OnBegin first begins the display processor, then writes the doctype, html, head with a UTF-8
 * meta tag, and an open body. OnEnd closes body and html and only then ends the display processor.
 * In between, each parse event is passed on to the display processor, while AddTitleBlock and
 * AddMessage write their blocks straight to the writer. The calls therefore need the order
 * OnBegin, then pieces and blocks, then OnEnd.
 */
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEBEngine.Processor;

namespace WelmeLio.Core.WEB.Extensions
{
    /// <summary>
    /// Builds one HTML document from several pieces: OnBegin opens the document, AddTitleBlock and
    /// AddMessage add headings and notices, the events of each piece pass through the display
    /// processor, and OnEnd closes the document.
    /// </summary>
    public class HTMLStructure : IHTMLProcessor
    {
        #region Fields

        /// <summary>
        /// Receives the events of every piece, and is also begun and ended by this class, so it is
        /// shared by all pieces.
        /// </summary>
        private readonly PageDisplayProcessor _displayProcessor;
        /// <summary>
        /// Taken from the display processor, so the frame tags and blocks reach the same output as
        /// the forwarded events without passing through the display processor itself.
        /// </summary>
        private readonly HTMLWriterBase _htmlWriter;

        #endregion

        #region Constructors

        public HTMLStructure(PageDisplayProcessor displayProcessor)
        {
            _displayProcessor = displayProcessor;
            _htmlWriter = displayProcessor.Writer;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a heading for the piece that follows
        /// </summary>
        public void AddTitleBlock(IHTMLParser htmlParser, string strTitle)
        {
            // Written as an h2 element with class "title" around the encoded text.
            WriteBlock(htmlParser, "h2", "title", strTitle);
        }

        /// <summary>
        /// Adds a notice paragraph
        /// </summary>
        public void AddMessage(IHTMLParser htmlParser, string strMessage)
        {
            WriteBlock(htmlParser, "p", "message", strMessage);
        }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            _displayProcessor.OnBegin(htmlParser);
            // The frame is written after the display processor has begun, so it falls inside that
            // processor's begin and end.
            _htmlWriter.OnDirective(htmlParser, new HTMLElementText("DOCTYPE html"));
            _htmlWriter.OnOpenTag(htmlParser, new HTMLElementOpen("html"), false);
            _htmlWriter.OnOpenTag(htmlParser, new HTMLElementOpen("head"), false);
            ParameterBag bagCharset = new ParameterBag();
            bagCharset["charset"] = "utf-8";
            // true marks the meta tag as single, so no closing tag is written for it, and the head
            // holds only this tag.
            _htmlWriter.OnOpenTag(htmlParser, new HTMLElementOpen("meta", bagCharset), true);
            _htmlWriter.OnCloseTag(htmlParser, new HTMLElementClose("head"));
            _htmlWriter.OnOpenTag(htmlParser, new HTMLElementOpen("body"), false);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            // Events of each piece are handed on unchanged; the frame around them comes only from
            // OnBegin and OnEnd.
            _displayProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _displayProcessor.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            _displayProcessor.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _displayProcessor.OnDirective(htmlParser, elementText);
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _displayProcessor.OnComment(htmlParser, elementText);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            // Body and html are closed before the display processor ends, which matches the tags
            // opened in OnBegin.
            _htmlWriter.OnCloseTag(htmlParser, new HTMLElementClose("body"));
            _htmlWriter.OnCloseTag(htmlParser, new HTMLElementClose("html"));
            _displayProcessor.OnEnd(htmlParser);
        }

        #endregion

        #region Implementation

        private void WriteBlock(IHTMLParser htmlParser, string strTag, string strClass, string strText)
        {
            ParameterBag bagClass = new ParameterBag();
            bagClass["class"] = strClass;
            _htmlWriter.OnOpenTag(htmlParser, new HTMLElementOpen(strTag, bagClass), false);
            // HtmlEncode turns null into an empty string and escapes markup, so a title such as "a
            // < b" is written as "a &lt; b".
            _htmlWriter.OnTextBlock(htmlParser, new HTMLElementText(HTMLText.HtmlEncode(strText)));
            _htmlWriter.OnCloseTag(htmlParser, new HTMLElementClose(strTag));
        }

        #endregion
    }
}
