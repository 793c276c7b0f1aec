using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
    /// <summary>
    /// A node of an HTMLDocument: an element with its children, or a text, comment or directive
    /// </summary>
    public class HTMLNode
    {
        #region Enums

        public enum Kind
        {
            Element,
            Text,
            Comment,
            Directive
        }

        #endregion

        #region Fields

        private List<HTMLNode> _lstChildren;

        #endregion

        #region Constructors

        internal HTMLNode(HTMLNode nodeParent, HTMLElementOpen elementOpen, bool bSingle)
        {
            Parent = nodeParent;
            NodeKind = Kind.Element;
            Element = elementOpen;
            Single = bSingle;
        }

        internal HTMLNode(HTMLNode nodeParent, Kind kind, HTMLElementText elementText)
        {
            Parent = nodeParent;
            NodeKind = kind;
            Text = elementText;
        }

        #endregion

        #region Properties

        public HTMLNode Parent { get; }

        public Kind NodeKind { get; }

        /// <summary>
        /// The opening tag of an element node (null for the document root)
        /// </summary>
        public HTMLElementOpen Element { get; }

        /// <summary>
        /// True for an element without content or closing tag
        /// </summary>
        public bool Single { get; }

        /// <summary>
        /// The content of a text, comment or directive node
        /// </summary>
        public HTMLElementText Text { get; }

        public List<HTMLNode> Children
        {
            get { return _lstChildren ?? (_lstChildren = new List<HTMLNode>()); }
        }

        #endregion
    }
}
