using WelmeLio.Core.WEB.Markup.XML.Parsing;

namespace WelmeLio.Core.WEB.Markup.XML.Interface
{
    /// <summary>
    /// A source of XML events
    /// </summary>
    public interface IXMLParser
    {
        /// <summary>
        /// The open elements around the current event, innermost first
        /// </summary>
        XMLTagStack TagStack { get; }
    }
}
