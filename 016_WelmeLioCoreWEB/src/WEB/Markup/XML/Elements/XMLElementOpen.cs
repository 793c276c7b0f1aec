/*
 * An XML opening tag that carries the attributes read with it.
 */
using WelmeLio.Core.WEB.Common;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    /// <summary>
    /// An opening tag with its attributes
    /// </summary>
    public class XMLElementOpen : XMLElement
    {
        #region Constructors

        public XMLElementOpen(string strName, ParameterBag bagParameters)
            : base(strName)
        {
            ParsedParamters = bagParameters;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The attributes of the tag, keyed by attribute name, exactly as the parser filled them.
        /// </summary>
        public ParameterBag ParsedParamters { get; }

        #endregion
    }
}
