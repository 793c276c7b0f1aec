using System;
using System.IO;
using HtmlAgilityPack;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
    /// <summary>
    /// Reads HTML (with HtmlAgilityPack, which tolerates unclosed and stray tags) and hands its
    /// tags, text, comments and directives to processors in document order
    /// </summary>
    public class HTMLParser : IHTMLParser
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
        /// Parses a whole document: OnBegin, the events, then OnEnd. funcKeepGoing is asked before
        /// each node; false stops the parse (OnEnd still runs).
        /// </summary>
        public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcKeepGoing)
        {
            ProcessSource(textReader, new[] { htmlProcessor }, funcKeepGoing);
        }

        /// <summary>
        /// Parses a whole document once for several processors; each event reaches them in array
        /// order
        /// </summary>
        public void ProcessSource(TextReader textReader, IHTMLProcessor[] aHtmlProcessors, Func<bool> funcKeepGoing)
        {
            HtmlDocument htmlDocument = Load(textReader.ReadToEnd());
            foreach (IHTMLProcessor processor in aHtmlProcessors)
            {
                processor.OnBegin(this);
            }
            _tagStack.Clear();
            HTMLNodeWalker.WalkChildren(htmlDocument.DocumentNode, this, _tagStack, aHtmlProcessors, funcKeepGoing ?? (() => true));
            _tagStack.Clear();
            foreach (IHTMLProcessor processor in aHtmlProcessors)
            {
                processor.OnEnd(this);
            }
        }

        public void ProcessSource(string strSource, IHTMLProcessor htmlProcessor, Func<bool> funcKeepGoing)
        {
            using (StringReader reader = new StringReader(strSource ?? string.Empty))
            {
                ProcessSource(reader, htmlProcessor, funcKeepGoing);
            }
        }

        /// <summary>
        /// Parses a fragment into a processor that is already begun: no OnBegin or OnEnd is sent,
        /// so the caller can put several fragments into one output
        /// </summary>
        public void ProcessSnippet(string strSnippet, IHTMLProcessor htmlProcessor)
        {
            HtmlDocument htmlDocument = Load(strSnippet ?? string.Empty);
            _tagStack.Clear();
            HTMLNodeWalker.WalkChildren(htmlDocument.DocumentNode, this, _tagStack, new[] { htmlProcessor }, () => true);
            _tagStack.Clear();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Deeper nesting (pages full of unclosed tags) stops the parse with an exception rather
        /// than overflowing the thread's stack inside HtmlAgilityPack
        /// </summary>
        private const int MaxNesting = 2000;

        private static HtmlDocument Load(string strHtml)
        {
            HtmlDocument htmlDocument = new HtmlDocument { OptionMaxNestedChildNodes = MaxNesting };
            htmlDocument.LoadHtml(strHtml);
            return htmlDocument;
        }

        #endregion
    }
}
