/*
 * Lays out HTML for reading. Before each block element outside pre, textarea, script and style, it
 * starts a new line indented two spaces per enclosing element. A stack with one entry per open
 * element turns an entry true once a block opens inside that element, so the element's closing tag
 * also gets a line of its own. For <div><p>x</p></div> at the top this writes "<div>", then "
 * <p>x</p>", then "</div>". Text made only of blanks is dropped.
 */
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    /// <summary>
    /// Writes HTML with block elements on lines of their own, indented by their depth; an element
    /// holding blocks gets its closing tag on a line of its own too
    /// </summary>
    public class HTMLFormatter : HTMLWriterBase
    {
        #region Fields

        /// <summary>
        /// Holds one entry per element opened through BeforeOpen and not yet closed; an entry is
        /// true once a block child has started a line inside that element.
        /// </summary>
        private readonly Stack<bool> _stackHasBlock = new Stack<bool>();
        /// <summary>
        /// This is true only before the first line is started and after OnEnd, so the first block
        /// begins without an empty line above it.
        /// </summary>
        private bool _bLineStart = true;

        #endregion

        #region Constructors

        public HTMLFormatter(TextWriter textWriter)
            : base(textWriter)
        {
        }

        #endregion

        #region Layout

        protected override void BeforeOpen(string strName)
        {
            // Depth here is still that of the parent, because the base class raises it only after
            // writing the tag; body inside html is therefore indented two spaces.
            bool bBlock = BlockElements.Contains(strName) && !Preserving;
            if (bBlock)
            {
                // Stack cannot change its top in place, so the parent's false entry is popped and
                // replaced with true.
                if (_stackHasBlock.Count > 0 && !_stackHasBlock.Peek())
                {
                    _stackHasBlock.Pop();
                    _stackHasBlock.Push(true);
                }
                NewLine();
            }
            // The matching pop is in BeforeClose; single tags pop at once through OnOpenTag
            _stackHasBlock.Push(false);
        }

        public override void OnOpenTag(Interface.IHTMLParser htmlParser, Elements.HTMLElementOpen elementOpen, bool bSingle)
        {
            base.OnOpenTag(htmlParser, elementOpen, bSingle);
            _bLineStart = false;
            if (bSingle)
            {
                _stackHasBlock.Pop();
            }
        }

        protected override void BeforeClose(string strName)
        {
            // The Count check makes a close with no matching open count as having no block.
            bool bHasBlock = _stackHasBlock.Count > 0 && _stackHasBlock.Pop();
            if (bHasBlock && !Preserving)
            {
                NewLine();
            }
        }

        public override void OnDirective(Interface.IHTMLParser htmlParser, Elements.HTMLElementText elementText)
        {
            NewLine();
            base.OnDirective(htmlParser, elementText);
        }

        protected override bool SkipBlankText()
        {
            return true;
        }

        public override void OnEnd(Interface.IHTMLParser htmlParser)
        {
            if (!_bLineStart)
            {
                Output.WriteLine();
                _bLineStart = true;
            }
            // The stack is cleared so that unbalanced events leave no entries behind for the next
            // document.
            _stackHasBlock.Clear();
            base.OnEnd(htmlParser);
        }

        private void NewLine()
        {
            if (!_bLineStart)
            {
                Output.WriteLine();
            }
            Output.Write(new string(' ', Depth * 2));
            _bLineStart = false;
        }

        #endregion
    }
}
