namespace WelmeLio.Core.WEB.Markup.HTML.Document
{
    /// <summary>
    /// A page held as a node tree, with the node found to hold its main content
    /// </summary>
    public class HTMLDocument
    {
        #region Constructors

        public HTMLDocument()
        {
            Root = new HTMLNode(null, null, false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The node holding the top-level nodes of the page
        /// </summary>
        public HTMLNode Root { get; }

        /// <summary>
        /// The element holding the main content; null until an analyser has chosen one
        /// </summary>
        public HTMLNode ContentNode { get; set; }

        #endregion
    }
}
