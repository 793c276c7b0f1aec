using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    /// <summary>
    /// Receives the parts of an HTML document in document order
    /// </summary>
    public interface IHTMLProcessor
    {
        void OnBegin(IHTMLParser htmlParser);

        /// <summary>
        /// bSingle is set for a tag that has no content and no closing tag (br, img, meta ...)
        /// </summary>
        void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);

        void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);

        /// <summary>
        /// The closed element is still on the parser's tag stack during this call
        /// </summary>
        void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);

        void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnEnd(IHTMLParser htmlParser);
    }
}
