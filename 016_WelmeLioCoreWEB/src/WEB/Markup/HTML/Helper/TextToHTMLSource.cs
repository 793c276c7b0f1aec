using System;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
    /// <summary>
    /// Presents plain text as HTML events: each run of lines between blank lines is a paragraph,
    /// and the lines inside a paragraph are separated by line breaks
    /// </summary>
    public class TextToHTMLSource : IHTMLParser
    {
        #region Fields

        private readonly HTMLTagStack _tagStack = new HTMLTagStack();

        #endregion

        #region Properties

        public HTMLTagStack TagStack
        {
            get { return _tagStack; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the events of the text to a processor that is already begun (no OnBegin or OnEnd)
        /// </summary>
        public void ProcessSource(string strText, IHTMLProcessor htmlProcessor)
        {
            string[] astrLines = (strText ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            bool bInParagraph = false;
            HTMLElementOpen elementParagraph = null;

            foreach (string strLine in astrLines)
            {
                if (strLine.Trim().Length == 0)
                {
                    if (bInParagraph)
                    {
                        htmlProcessor.OnCloseTag(this, new HTMLElementClose("p"));
                        _tagStack.Pop();
                        bInParagraph = false;
                    }
                    continue;
                }
                if (!bInParagraph)
                {
                    elementParagraph = new HTMLElementOpen("p");
                    htmlProcessor.OnOpenTag(this, elementParagraph, false);
                    _tagStack.Push(elementParagraph);
                    bInParagraph = true;
                }
                else
                {
                    htmlProcessor.OnOpenTag(this, new HTMLElementOpen("br"), true);
                }
                htmlProcessor.OnTextBlock(this, new HTMLElementText(HTMLText.HtmlEncode(strLine.TrimEnd())));
            }
            if (bInParagraph)
            {
                htmlProcessor.OnCloseTag(this, new HTMLElementClose("p"));
                _tagStack.Pop();
            }
        }

        #endregion
    }
}
