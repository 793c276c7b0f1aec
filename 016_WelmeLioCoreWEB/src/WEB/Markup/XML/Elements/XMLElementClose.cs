/*
 * A closing tag of an XML document, identified only by its name as written.
 */
namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    /// <summary>
    /// A closing tag
    /// </summary>
    public class XMLElementClose : XMLElement
    {
        #region Constructors

        public XMLElementClose(string strName)
            : base(strName)
        {
        }

        #endregion
    }
}
