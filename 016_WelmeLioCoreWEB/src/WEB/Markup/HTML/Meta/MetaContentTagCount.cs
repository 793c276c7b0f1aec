/*
 * Counts tags as each opening tag arrives. The walker pushes an element only after its open event,
 * so at that moment the tag stack holds just its ancestors. Every ancestor gets one more Tags, and
 * a p adds one Paragraphs to the innermost ancestor, which is its direct parent. Opening a p under
 * [html, body, div] gives html, body and div one Tags each and div one Paragraphs. Single tags
 * count too. Add is shared with MetaContentSize.
 */
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// Counts on every open element the tags inside it and the paragraphs directly inside it
    /// </summary>
    public class MetaContentTagCount : IHTMLProcessor
    {
        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            int iCount = htmlParser.TagStack.Count;
            for (int iIndex = 0; iIndex < iCount; iIndex++)
            {
                Add(htmlParser.TagStack[iIndex].Meta, MetaContentKeys.Tags, 1);
            }
            if (elementOpen.Name == "p" && iCount > 0)
            {
                Add(htmlParser.TagStack[iCount - 1].Meta, MetaContentKeys.Paragraphs, 1);
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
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

        #region Implementation

        internal static void Add(Dictionary<string, int> dictMeta, string strKey, int iValue)
        {
            int iOld;
            // TryGetValue leaves iOld at zero when the key is missing, so the first Add for a key
            // creates the entry with iValue.
            dictMeta.TryGetValue(strKey, out iOld);
            dictMeta[strKey] = iOld + iValue;
        }

        #endregion
    }
}
