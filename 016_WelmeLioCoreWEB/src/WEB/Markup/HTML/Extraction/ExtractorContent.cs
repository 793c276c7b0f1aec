/*
 * Filters a stream of HTML events down to the main content before handing it to the next
 * processor. Each open, text, close and comment event is first checked with InContent, and events
 * outside the content are dropped. Inside it, an element named in _setRemoved starts a skipped
 * subtree; _iSkipDepth counts the elements open within it, so the matching close ends the skip and
 * everything in between is dropped. Directives are never passed on.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    /// <summary>
    /// Passes on only the main content of a page replayed by an HTMLNodeIterator (from any other
    /// parser, everything inside the body), leaving out scripts, styles, navigation, forms and
    /// other page furniture with all they contain
    /// </summary>
    public class ExtractorContent : IHTMLProcessor
    {
        #region Fields

        /// <summary>
        /// Compared exactly; HTMLElementOpen lower-cases names, so "SCRIPT" in the source matches
        /// as well.
        /// </summary>
        private static readonly HashSet<string> _setRemoved = new HashSet<string>(StringComparer.Ordinal)
        {
            "script", "style", "noscript", "nav", "aside", "footer", "header", "form", "iframe", "button", "input",
            "select", "textarea", "object", "embed", "svg", "canvas", "template", "head", "title", "meta", "link", "base"
        };

        private readonly IHTMLProcessor _processorNext;
        /// <summary>
        /// Non-single elements open inside a removed subtree, the removed one included; zero while
        /// events pass. Example: &lt;nav&gt;&lt;ul&gt;&lt;li&gt;x&lt;/li&gt;&lt;/ul&gt;&lt;/nav&gt;
        /// raises it to 3 and drops the text, and the three closes bring it back to 0.
        /// </summary>
        private int _iSkipDepth;

        #endregion

        #region Constructors

        public ExtractorContent(IHTMLProcessor processorNext)
        {
            _processorNext = processorNext;
        }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            // Reset so that a run cut off inside a removed subtree does not carry its skip into
            // the next page.
            _iSkipDepth = 0;
            _processorNext.OnBegin(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (!InContent(htmlParser))
            {
                return;
            }
            if (_iSkipDepth > 0 || _setRemoved.Contains(elementOpen.Name))
            {
                // A single removed tag such as input is dropped without starting a skip, because
                // no close event follows it.
                if (!bSingle)
                {
                    _iSkipDepth++;
                }
                return;
            }
            _processorNext.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (InContent(htmlParser) && _iSkipDepth == 0)
            {
                _processorNext.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (!InContent(htmlParser))
            {
                return;
            }
            // Relies on balanced open and close events inside the content; each close inside a
            // skip undoes one count.
            if (_iSkipDepth > 0)
            {
                _iSkipDepth--;
                return;
            }
            _processorNext.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (InContent(htmlParser) && _iSkipDepth == 0)
            {
                _processorNext.OnComment(htmlParser, elementText);
            }
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _processorNext.OnEnd(htmlParser);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Inside the chosen content node of an iterator; for other parsers inside the body. The
        /// content node's own tags are not passed on, only what it holds.
        /// </summary>
        private static bool InContent(IHTMLParser htmlParser)
        {
            HTMLNodeIterator iterator = htmlParser as HTMLNodeIterator;
            if (iterator != null)
            {
                return iterator.InContent;
            }
            return htmlParser.TagStack.Contains("body");
        }

        #endregion
    }
}
