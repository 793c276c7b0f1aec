namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    /// <summary>
    /// A named tag of an XML document
    /// </summary>
    public abstract class XMLElement
    {
        #region Constructors

        protected XMLElement(string strName)
        {
            Name = strName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The tag name as written
        /// </summary>
        public string Name { get; }

        #endregion
    }
}
