/*
 * Pulls the visible text out of a parse. Each text block outside script and style is
 * entity-decoded and trimmed, and if anything is left it goes to the action on its own. Blocks are
 * not joined, and every other event is ignored.
 */
using System;
using System.Net;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    /// <summary>
    /// Hands each piece of readable text of a page (decoded, blanks trimmed) to an action;
    /// script and style content is skipped
    /// </summary>
    public class ExtractorTextProcess : IHTMLProcessor
    {
        #region Fields

        private readonly Action<string> _actionText;

        #endregion

        #region Constructors

        public ExtractorTextProcess(Action<string> actionText)
        {
            _actionText = actionText;
        }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // Uses the parser's TagStack of open tags, so text nested anywhere below a script or
            // style element is skipped.
            if (htmlParser.TagStack.Contains("script") || htmlParser.TagStack.Contains("style"))
            {
                return;
            }
            // Decoding comes before trimming, so " &amp; more " yields "& more", and blocks
            // holding only blanks are dropped.
            string strText = WebUtility.HtmlDecode(elementText.Content ?? string.Empty).Trim();
            if (strText.Length > 0)
            {
                _actionText(strText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }

        #endregion
    }
}
