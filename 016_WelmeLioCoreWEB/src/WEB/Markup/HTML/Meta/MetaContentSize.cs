/*
 * Adds text lengths to the Meta counters of the open elements as each text event arrives. It reads
 * the parser's tag stack, outermost first, to find the elements around the text, and it ignores
 * every other event. Text under script, style, noscript or head is counted nowhere.
 */
using System.Net;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// Measures on every open element the readable text inside it, the part of it inside links,
    /// and the link-free text of the paragraphs directly inside it. Script and style text is not
    /// counted.
    /// </summary>
    public class MetaContentSize : IHTMLProcessor
    {
        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            var tagStack = htmlParser.TagStack;
            if (tagStack.Contains("script") || tagStack.Contains("style") || tagStack.Contains("noscript") || tagStack.Contains(TagID.HEAD))
            {
                return;
            }
            // The length is taken after entities are decoded and the text is trimmed, so " &amp; b
            // " counts as 3 characters. Text that trims to nothing adds nothing.
            int iLength = WebUtility.HtmlDecode(elementText.Content ?? string.Empty).Trim().Length;
            if (iLength == 0)
            {
                return;
            }
            bool bInLink = tagStack.Contains(TagID.TagA);
            int iParagraph = -1;
            // Every enclosing element gets the length, and when any of them is a link, every one
            // also gets it as link text. iParagraph ends at the innermost p.
            for (int iIndex = 0; iIndex < tagStack.Count; iIndex++)
            {
                HTMLElementOpen element = tagStack[iIndex];
                MetaContentTagCount.Add(element.Meta, MetaContentKeys.Text, iLength);
                if (bInLink)
                {
                    MetaContentTagCount.Add(element.Meta, MetaContentKeys.LinkText, iLength);
                }
                if (element.Name == "p")
                {
                    iParagraph = iIndex;
                }
            }
            // The paragraph's parent gets the link-free paragraph text, not the p itself. The
            // check skips text outside any p and a p that has no parent. Example: "Hello" under
            // [html, body, div, p] adds 5 to Text on all four and 5 to ParagraphText on div.
            if (iParagraph > 0 && !bInLink)
            {
                MetaContentTagCount.Add(tagStack[iParagraph - 1].Meta, MetaContentKeys.ParagraphText, iLength);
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
