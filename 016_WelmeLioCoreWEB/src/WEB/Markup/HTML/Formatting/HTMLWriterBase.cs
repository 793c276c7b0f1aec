/*
 * Turns processor events back into HTML text. It keeps two counters that every layout needs: the
 * depth of open elements, and the number of open pre, textarea, script and style elements, inside
 * which text is written unchanged. A derived writer chooses the layout only through three hooks:
 * BeforeOpen runs before an opening tag is written, BeforeClose before a closing tag, and
 * SkipBlankText decides whether text folded to one space is dropped. OnBegin resets both counters,
 * and OnEnd only flushes the writer, which stays open for the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    /// <summary>
    /// Writes the events it receives back out as HTML text. The derived writers decide the layout.
    /// </summary>
    public abstract class HTMLWriterBase : IHTMLProcessor
    {
        #region Fields

        /// <summary>
        /// A single tag with one of these names is written without a closing tag; any other single
        /// tag gets its close at once, so a self-closed div comes out as &lt;div&gt;&lt;/div&gt;.
        /// </summary>
        private static readonly HashSet<string> _setVoid = new HashSet<string>(StringComparer.Ordinal)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        /// <summary>
        /// Elements that start on a line of their own in indented output
        /// </summary>
        protected static readonly HashSet<string> BlockElements = new HashSet<string>(StringComparer.Ordinal)
        {
            "html", "head", "body", "title", "meta", "link", "style", "script", "div", "p", "h1", "h2", "h3", "h4", "h5", "h6",
            "ul", "ol", "li", "dl", "dt", "dd", "table", "thead", "tbody", "tfoot", "tr", "td", "th", "blockquote", "pre",
            "section", "article", "header", "footer", "nav", "aside", "main", "figure", "figcaption", "form", "hr", "br"
        };

        /// <summary>
        /// Matches any run of whitespace, line breaks included.
        /// </summary>
        private static readonly Regex _regexSpace = new Regex(@"\s+", RegexOptions.Compiled);

        private readonly TextWriter _textWriter;
        private int _iDepth;
        /// <summary>
        /// Each open preserving element adds one, so nested ones keep Preserving true until the
        /// outermost one closes.
        /// </summary>
        private int _iPreserve;

        #endregion

        #region Constructors

        protected HTMLWriterBase(TextWriter textWriter)
        {
            _textWriter = textWriter;
        }

        #endregion

        #region Properties

        protected TextWriter Output
        {
            get { return _textWriter; }
        }

        /// <summary>
        /// The number of elements open in the output
        /// </summary>
        protected int Depth
        {
            get { return _iDepth; }
        }

        /// <summary>
        /// True inside pre, textarea, script and style, where text is written unchanged
        /// </summary>
        protected bool Preserving
        {
            get { return _iPreserve > 0; }
        }

        #endregion

        #region IHTMLProcessor

        public virtual void OnBegin(IHTMLParser htmlParser)
        {
            _iDepth = 0;
            _iPreserve = 0;
        }

        public virtual void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            // Called before anything is written so that the layout can start a new line; Depth
            // here is still that of the parent.
            BeforeOpen(elementOpen.Name);
            _textWriter.Write('<');
            _textWriter.Write(elementOpen.Name);
            foreach (KeyValuePair<string, string> kvpParameter in elementOpen.ParsedParameters)
            {
                _textWriter.Write(' ');
                _textWriter.Write(kvpParameter.Key);
                _textWriter.Write("=\"");
                // Every attribute is written double-quoted; a null value becomes an empty one, and
                // double quotes inside a value become &quot;.
                _textWriter.Write((kvpParameter.Value ?? string.Empty).Replace("\"", "&quot;"));
                _textWriter.Write('"');
            }
            _textWriter.Write('>');
            if (bSingle)
            {
                if (!_setVoid.Contains(elementOpen.Name))
                {
                    _textWriter.Write("</" + elementOpen.Name + ">");
                }
                // A single tag gets no close event, so it changes neither Depth nor the preserve
                // count.
                return;
            }
            _iDepth++;
            if (IsPreserving(elementOpen.Name))
            {
                _iPreserve++;
            }
        }

        public virtual void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            string strText = elementText.Content ?? string.Empty;
            if (!Preserving)
            {
                // For example "  a\n\tb " becomes " a b ". Text made only of blanks becomes
                // exactly one space, which is the one case where SkipBlankText is asked.
                strText = _regexSpace.Replace(strText, " ");
                if (strText == " " && SkipBlankText())
                {
                    return;
                }
            }
            _textWriter.Write(strText);
        }

        public virtual void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // The count drops only while above zero and Depth is held at zero, so a stray closing
            // tag cannot push either one below zero.
            if (IsPreserving(elementClose.Name) && _iPreserve > 0)
            {
                _iPreserve--;
            }
            // Both counters change before BeforeClose, so once the outermost pre closes, the hook
            // already sees Preserving as false.
            _iDepth = Math.Max(0, _iDepth - 1);
            BeforeClose(elementClose.Name);
            _textWriter.Write("</" + elementClose.Name + ">");
        }

        public virtual void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // The content comes without its brackets, so "DOCTYPE html" is written back as
            // <!DOCTYPE html>.
            _textWriter.Write("<!" + elementText.Content + ">");
        }

        public virtual void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            _textWriter.Write("<!--" + elementText.Content + "-->");
        }

        public virtual void OnEnd(IHTMLParser htmlParser)
        {
            // This flushes the writer but does not close it.
            _textWriter.Flush();
        }

        #endregion

        #region Layout

        /// <summary>
        /// Called before an opening tag is written
        /// </summary>
        protected abstract void BeforeOpen(string strName);

        /// <summary>
        /// Called before a closing tag is written (Depth is already that of the closed element)
        /// </summary>
        protected abstract void BeforeClose(string strName);

        /// <summary>
        /// True when text made only of blanks is dropped
        /// </summary>
        protected abstract bool SkipBlankText();

        private static bool IsPreserving(string strName)
        {
            // The comparison is ordinal and case-sensitive, so only lower-case names start
            // preserving.
            return strName == "pre" || strName == "textarea" || strName == "script" || strName == "style";
        }

        #endregion
    }
}
