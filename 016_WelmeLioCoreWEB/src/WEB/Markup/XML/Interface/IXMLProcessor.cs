using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Interface
{
    /// <summary>
    /// Receives the parts of an XML document in document order
    /// </summary>
    public interface IXMLProcessor
    {
        void OnBegin(IXMLParser xmlParser);

        /// <summary>
        /// bSingle is set for an empty element written as &lt;name/&gt;, which gets no close
        /// </summary>
        void OnOpenTag(IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle);

        void OnTextBlock(IXMLParser xmlParser, XMLElementText elementText);

        /// <summary>
        /// The closed element is still on the tag stack (at index 0) during this call
        /// </summary>
        void OnCloseTag(IXMLParser xmlParser, XMLElementClose elementClose);

        void OnDirective(IXMLParser xmlParser, XMLElementText elementText);

        void OnComment(IXMLParser xmlParser, XMLElementText elementText);

        void OnEnd(IXMLParser xmlParser);
    }
}
