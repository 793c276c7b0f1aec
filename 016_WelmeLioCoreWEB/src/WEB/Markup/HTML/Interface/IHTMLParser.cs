using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    /// <summary>
    /// A source of HTML events
    /// </summary>
    public interface IHTMLParser
    {
        /// <summary>
        /// The open elements around the current event, outermost first
        /// </summary>
        HTMLTagStack TagStack { get; }
    }
}
