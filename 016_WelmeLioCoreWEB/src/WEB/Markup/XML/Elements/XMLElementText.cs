namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    /// <summary>
    /// Text, a comment or a directive
    /// </summary>
    public class XMLElementText
    {
        #region Constructors

        public XMLElementText(string strContent)
        {
            Content = strContent;
        }

        #endregion

        #region Properties

        public string Content { get; }

        #endregion
    }
}
