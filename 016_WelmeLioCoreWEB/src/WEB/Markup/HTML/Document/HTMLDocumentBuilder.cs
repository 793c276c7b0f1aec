/*
 * Turns the event stream of a parse into the node tree of an HTMLDocument. A cursor stays on the
 * element currently open: opening tags add a child and descend, text, comments and directives
 * become leaf children, and closing tags climb one level. OnBegin empties the document first, so
 * one builder can serve several parses.
 */
using System;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
    /// <summary>
    /// Builds an HTMLDocument from the events of a parse; raises ElementClosed as each element is
    /// complete
    /// </summary>
    public class HTMLDocumentBuilder : IHTMLProcessor
    {
        #region Fields

        private readonly HTMLDocument _htmlDocument;
        /// <summary>
        /// The node that new children are added to. It starts at the root and moves down on each
        /// opening tag that is not single.
        /// </summary>
        private HTMLNode _nodeCurrent;

        #endregion

        #region Constructors

        public HTMLDocumentBuilder(HTMLDocument htmlDocument)
        {
            _htmlDocument = htmlDocument;
            _nodeCurrent = htmlDocument.Root;
        }

        #endregion

        #region Properties

        public HTMLDocument Document
        {
            get { return _htmlDocument; }
        }

        /// <summary>
        /// Raised when an element and all its content have been added
        /// </summary>
        public event Action<HTMLNode> ElementClosed;

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            _htmlDocument.Root.Children.Clear();
            _htmlDocument.ContentNode = null;
            _nodeCurrent = _htmlDocument.Root;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            HTMLNode node = new HTMLNode(_nodeCurrent, elementOpen, bSingle);
            _nodeCurrent.Children.Add(node);
            // A single tag gets no close event, so it is reported complete at once and the cursor
            // stays where it is.
            if (bSingle)
            {
                ElementClosed?.Invoke(node);
            }
            else
            {
                _nodeCurrent = node;
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _nodeCurrent.Children.Add(new HTMLNode(_nodeCurrent, HTMLNode.Kind.Text, elementText));
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // Close tags are matched by depth only, not by name. A close at the root is dropped,
            // and "<ul><li>a</ul>" closes the li but leaves the ul open.
            if (_nodeCurrent.Parent == null)
            {
                return;
            }
            HTMLNode nodeClosed = _nodeCurrent;
            _nodeCurrent = _nodeCurrent.Parent;
            ElementClosed?.Invoke(nodeClosed);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _nodeCurrent.Children.Add(new HTMLNode(_nodeCurrent, HTMLNode.Kind.Directive, elementText));
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _nodeCurrent.Children.Add(new HTMLNode(_nodeCurrent, HTMLNode.Kind.Comment, elementText));
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            // Elements still open at the end stay in the tree, but no ElementClosed event is
            // raised for them.
            _nodeCurrent = _htmlDocument.Root;
        }

        #endregion
    }
}
