/*
 * Sits between the parser and an HTMLWriterBase and forwards only what may be shown. A removed
 * element is skipped together with all its content through a depth counter, which OnBegin resets.
 * Every tag that passes is rebuilt by CleanElement, so the writer never sees the parsed attribute
 * bag. Comments never reach the writer, and directives reach it only outside content-only mode.
 */
using System;
using System.Collections.Generic;
using System.Net;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEBEngine.Processor
{
    /// <summary>
    /// Makes a page safe and self-contained for display before it reaches the writer: scripts,
    /// frames, plug-ins, comments and script attributes are removed and link and resource addresses
    /// are made absolute against BaseAddress. With bContentOnly only the body's content passes
    /// (the html, head and body tags and everything in the head are left out), so several pages
    /// can go into one document.
    /// </summary>
    public class PageDisplayProcessor : IHTMLProcessor
    {
        #region Fields

        /// <summary>
        /// Elements dropped together with all their content; names are compared ordinally, so case
        /// matters.
        /// </summary>
        private static readonly HashSet<string> _setRemoved = new HashSet<string>(StringComparer.Ordinal)
        {
            "script", "noscript", "iframe", "frame", "frameset", "object", "embed", "applet", "template"
        };

        /// <summary>
        /// Attribute names whose values are addresses; they are matched after the name is
        /// lowercased.
        /// </summary>
        private static readonly HashSet<string> _setAddress = new HashSet<string>(StringComparer.Ordinal)
        {
            "href", "src", "poster", "background", "cite", "action"
        };

        private readonly bool _bContentOnly;
        private readonly HTMLWriterBase _htmlWriter;
        private string _strBaseAddress;
        /// <summary>
        /// The number of open non-single elements inside the removed element being skipped, the
        /// removed one included; 0 means events pass.
        /// </summary>
        private int _iSkipDepth;

        #endregion

        #region Constructors

        public PageDisplayProcessor(bool bContentOnly, HTMLWriterBase htmlWriter)
        {
            _bContentOnly = bContentOnly;
            _htmlWriter = htmlWriter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The address of the page, for resolving relative addresses
        /// </summary>
        public string BaseAddress
        {
            get { return _strBaseAddress; }
            set { _strBaseAddress = value; }
        }

        /// <summary>
        /// Exposes, inside the assembly, the writer this processor feeds.
        /// </summary>
        internal HTMLWriterBase Writer
        {
            get { return _htmlWriter; }
        }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            // A run stopped in the middle of a removed element could leave a non-zero depth, which
            // would hide the whole next page.
            _iSkipDepth = 0;
            _htmlWriter.OnBegin(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_iSkipDepth > 0)
            {
                // Nested non-single tags raise the depth so their closes do not end the skip
                // early; e.g. <script><b></b></script> goes 1, 2, 1, 0.
                if (!bSingle)
                {
                    _iSkipDepth++;
                }
                return;
            }
            // In content-only mode head is removed like a script, so everything inside it goes
            // with it.
            if (_setRemoved.Contains(elementOpen.Name) || (_bContentOnly && elementOpen.Name == "head"))
            {
                // A single removed tag such as <embed/> gets no close, so nothing needs skipping
                // after it.
                if (!bSingle)
                {
                    _iSkipDepth = 1;
                }
                return;
            }
            // These tags are dropped on their own while their children still pass; base, meta and
            // link are dropped even outside head.
            if (_bContentOnly && IsContentOnlyDropped(elementOpen.Name))
            {
                return;
            }
            _htmlWriter.OnOpenTag(htmlParser, CleanElement(elementOpen), bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_iSkipDepth == 0)
            {
                _htmlWriter.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // Any close lowers the depth, whatever its name, which matches the counting in
            // OnOpenTag.
            if (_iSkipDepth > 0)
            {
                _iSkipDepth--;
                return;
            }
            if (_bContentOnly && IsContentOnlyDropped(elementClose.Name))
            {
                return;
            }
            _htmlWriter.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // In content-only mode no directive passes, since the output goes inside another
            // document.
            if (_iSkipDepth == 0 && !_bContentOnly)
            {
                _htmlWriter.OnDirective(htmlParser, elementText);
            }
        }

        /// <summary>
        /// Left empty, so no comment ever reaches the writer.
        /// </summary>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _htmlWriter.OnEnd(htmlParser);
        }

        #endregion

        #region Implementation

        private static bool IsContentOnlyDropped(string strName)
        {
            return strName == "html" || strName == "body" || strName == "base" || strName == "meta" || strName == "link";
        }

        /// <summary>
        /// A copy of the element without script attributes and with absolute addresses
        /// </summary>
        private HTMLElementOpen CleanElement(HTMLElementOpen elementOpen)
        {
            ParameterBag bagClean = new ParameterBag();
            foreach (KeyValuePair<string, string> kvpParameter in elementOpen.ParsedParameters)
            {
                // Names are lowercased, so the writer gets lowercase attribute names and an
                // uppercase ONCLICK is caught below too.
                string strName = kvpParameter.Key.ToLowerInvariant();
                string strValue = kvpParameter.Value ?? string.Empty;
                // Every attribute whose name starts with "on" is dropped, event handlers such as
                // onclick and onload among them.
                if (strName.StartsWith("on", StringComparison.Ordinal))
                {
                    continue;
                }
                if (_setAddress.Contains(strName))
                {
                    // The value is decoded and trimmed first, so a scheme written with entities or
                    // leading spaces is still recognised.
                    string strAddress = WebUtility.HtmlDecode(strValue).Trim();
                    if (strAddress.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase)
                        || strAddress.StartsWith("vbscript:", StringComparison.OrdinalIgnoreCase))
                    {
                        // The whole attribute is dropped, not just emptied.
                        continue;
                    }
                    // A fragment such as "#top" keeps its original value, unresolved, so it still
                    // points inside the page.
                    if (!strAddress.StartsWith("#", StringComparison.Ordinal))
                    {
                        // Other addresses are resolved against BaseAddress and then encoded again,
                        // because the value was decoded above and goes out as attribute text.
                        strValue = WebUtility.HtmlEncode(URLHelper.MakeFullResourceURL(_strBaseAddress, strAddress, true));
                    }
                }
                bagClean[strName] = strValue;
            }
            // Only the element name is taken from the original; the parsed element itself is left
            // unchanged.
            return new HTMLElementOpen(elementOpen.Name, bagClean);
        }

        #endregion
    }
}
