namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>
    /// Text, a comment or a directive as written in the source (entities not decoded)
    /// </summary>
    public class HTMLElementText
    {
        #region Constructors

        public HTMLElementText(string strContent)
        {
            Content = strContent;
        }

        #endregion

        #region Properties

        public string Content { get; }

        #endregion
    }
}
