/*
 * Forwards each parse event to every next processor in array order, optionally dropping comments
 * and empty elements. With RemoveEmpty, each non-single opening tag is held in a pending list.
 * Real text or an img, video or audio tag flushes the whole list to the next processors. A close
 * tag that meets a non-empty list discards the innermost held tag instead, so an element's open
 * and close either both pass or both vanish. The list is reset on OnBegin and OnEnd.
 */
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
    /// <summary>
    /// Passes events on to several processors, leaving out comments (RemoveComments) and elements
    /// that hold no text and no image (RemoveEmpty)
    /// </summary>
    public class FilterCleaner : IHTMLProcessor
    {
        #region Fields

        /// <summary>
        /// The processors that every forwarded event goes to, in array order.
        /// </summary>
        private readonly IHTMLProcessor[] _aProcessorsNext;

        /// <summary>
        /// Opening tags held back until their element proves to have content
        /// </summary>
        private readonly List<HTMLElementOpen> _lstPending = new List<HTMLElementOpen>();

        #endregion

        #region Constructors

        public FilterCleaner(IHTMLProcessor[] aProcessorsNext)
        {
            _aProcessorsNext = aProcessorsNext;
        }

        #endregion

        #region Properties

        public bool RemoveEmpty { get; set; }

        public bool RemoveComments { get; set; }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            // Tags still held back from an earlier run must not leak into this one.
            _lstPending.Clear();
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnBegin(htmlParser);
            }
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (RemoveEmpty)
            {
                // A non-single element gets a close later, so its opening waits until the element
                // shows content or closes empty.
                if (!bSingle)
                {
                    _lstPending.Add(elementOpen);
                    return;
                }
                // Media counts as content even without text: every held-back ancestor is sent
                // first, so the media tag lands inside them.
                if (elementOpen.Name == "img" || elementOpen.Name == "video" || elementOpen.Name == "audio")
                {
                    FlushPending(htmlParser);
                }
                else if (_lstPending.Count > 0)
                {
                    // Any other single tag inside a still-empty element is not passed on.
                    return;
                }
            }
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (RemoveEmpty)
            {
                // Whitespace-only text, or text that trims to exactly "&nbsp;", is not content;
                // e.g. "  &nbsp; " inside a held-back p is dropped along with it.
                if (string.IsNullOrWhiteSpace(elementText.Content) || elementText.Content.Trim() == "&nbsp;")
                {
                    // Blank text passes only when no element is held back.
                    if (_lstPending.Count > 0)
                    {
                        return;
                    }
                }
                else
                {
                    // Real text proves every held-back element non-empty, so all of them are sent,
                    // outermost first.
                    FlushPending(htmlParser);
                }
            }
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // Held-back tags are always the innermost open ones, so the last one matches this
            // close. For "<div><p></p>text</div>", the p close drops p, the text then flushes div,
            // and the div close passes.
            if (RemoveEmpty && _lstPending.Count > 0)
            {
                // The element never got content: its held-back opening tag is dropped with it
                _lstPending.RemoveAt(_lstPending.Count - 1);
                return;
            }
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnCloseTag(htmlParser, elementClose);
            }
        }

        /// <summary>
        /// Directives always pass, whatever the options.
        /// </summary>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnDirective(htmlParser, elementText);
            }
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (RemoveComments)
            {
                return;
            }
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnComment(htmlParser, elementText);
            }
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            // Openings still held at the end belong to elements that never got content, and they
            // are dropped.
            _lstPending.Clear();
            foreach (IHTMLProcessor processor in _aProcessorsNext)
            {
                processor.OnEnd(htmlParser);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Each held-back opening is sent as non-single in arrival order, so outer tags come before
        /// inner ones; the list is then empty again.
        /// </summary>
        private void FlushPending(IHTMLParser htmlParser)
        {
            foreach (HTMLElementOpen elementOpen in _lstPending)
            {
                foreach (IHTMLProcessor processor in _aProcessorsNext)
                {
                    processor.OnOpenTag(htmlParser, elementOpen, false);
                }
            }
            _lstPending.Clear();
        }

        #endregion
    }
}
