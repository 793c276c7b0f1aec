using System.IO;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    /// <summary>
    /// Writes HTML compactly: no line breaks or indentation added, runs of blanks in text folded
    /// to one space
    /// </summary>
    public class HTMLCompiler : HTMLWriterBase
    {
        #region Constructors

        public HTMLCompiler(TextWriter textWriter)
            : base(textWriter)
        {
        }

        #endregion

        #region Layout

        protected override void BeforeOpen(string strName)
        {
        }

        protected override void BeforeClose(string strName)
        {
        }

        protected override bool SkipBlankText()
        {
            return false;
        }

        #endregion
    }
}
