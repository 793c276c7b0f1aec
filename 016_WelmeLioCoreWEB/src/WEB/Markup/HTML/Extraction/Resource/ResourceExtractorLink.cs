/*
 * Gathers the links of a parse into a LinkCollection. Each a or area href is decoded, checked by
 * the filter, resolved against the current document base and kept only if the result is a valid
 * URL. A base tag changes that document base for the rest of the parse. With names enabled, the
 * raw text inside an anchor is buffered until the anchor closes, then decoded, its blanks folded,
 * and the result added to the link. OnBegin resets the per-parse state, but the collection lasts
 * across parses until ResetLinks.
 */
using System;
using System.Net;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
    /// <summary>
    /// Collects the links of a page (a and area tags), resolved against the page address or the
    /// page's own base tag. The filter sees each address as written and decides whether it is kept.
    /// </summary>
    public class ResourceExtractorLink : IHTMLProcessor
    {
        #region Fields

        private readonly MIMETypeFileMap _mimeTypeFileMap;
        private readonly bool _bIncludeNames;
        private readonly Func<string, bool> _funcFilter;
        private LinkCollection _linkCollection = new LinkCollection();
        /// <summary>
        /// Set by the caller before a parse and copied into _strDocumentBase at OnBegin.
        /// </summary>
        private string _strBaseAddress;
        /// <summary>
        /// The base used to resolve links in the current parse; base tags change it.
        /// </summary>
        private string _strDocumentBase;
        /// <summary>
        /// The link whose anchor is open. It is null when no anchor is open or when the anchor's
        /// href was rejected, and then no text is gathered.
        /// </summary>
        private Link _linkCurrent;
        private readonly StringBuilder _sbName = new StringBuilder();

        #endregion

        #region Constructors

        public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, Func<string, bool> funcFilter)
            : this(mimeTypeFileMap, false, funcFilter)
        {
        }

        /// <summary>
        /// With bIncludeNames the text of each anchor is kept as the link's name
        /// </summary>
        public ResourceExtractorLink(MIMETypeFileMap mimeTypeFileMap, bool bIncludeNames, Func<string, bool> funcFilter)
        {
            _mimeTypeFileMap = mimeTypeFileMap;
            _bIncludeNames = bIncludeNames;
            _funcFilter = funcFilter;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The address of the page the links are resolved against
        /// </summary>
        public string BaseAddress
        {
            get { return _strBaseAddress; }
            set { _strBaseAddress = value; }
        }

        public LinkCollection Links
        {
            get { return _linkCollection; }
        }

        public bool HaveLinks
        {
            get { return _linkCollection.Count > 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts a new collection; links found before stay in the collection handed out earlier
        /// </summary>
        public void ResetLinks()
        {
            _linkCollection = new LinkCollection();
        }

        #endregion

        #region IHTMLProcessor

        public void OnBegin(IHTMLParser htmlParser)
        {
            // Each parse starts again from BaseAddress, so a base tag seen in an earlier page does
            // not carry over.
            _strDocumentBase = _strBaseAddress;
            _linkCurrent = null;
            _sbName.Length = 0;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.Name)
            {
                case "base":
                    {
                        string strBase = WebUtility.HtmlDecode(elementOpen.ParsedParameters["href"]).Trim();
                        if (strBase.Length > 0)
                        {
                            // Each base href is resolved against the base so far, so a second base
                            // tag is read relative to the first.
                            _strDocumentBase = URLHelper.MakeFullResourceURL(_strDocumentBase, strBase, true);
                        }
                        break;
                    }
                case "a":
                case "area":
                    {
                        _linkCurrent = AddLink(elementOpen.ParsedParameters["href"]);
                        _sbName.Length = 0;
                        // An area tag or a self-closing anchor holds no text, so it is closed at
                        // once. It gets no name, because CloseLink ignores empty names.
                        if (bSingle || elementOpen.NameID != TagID.TagA)
                        {
                            CloseLink();
                        }
                        break;
                    }
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_linkCurrent != null)
            {
                // Raw text is appended here; decoding and folding of blanks wait until CloseLink.
                _sbName.Append(elementText.Content);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // Any closing a tag ends the open link, whatever else is nested inside it.
            if (elementClose.NameID == TagID.TagA)
            {
                CloseLink();
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            // An anchor that was never closed still gets the name gathered for it.
            CloseLink();
        }

        #endregion

        #region Implementation

        private Link AddLink(string strHref)
        {
            // Entities are decoded before the filter, so "a?x=1&amp;y=2" reaches it as
            // "a?x=1&y=2".
            string strURL = WebUtility.HtmlDecode(strHref ?? string.Empty).Trim();
            if (strURL.Length == 0)
            {
                return null;
            }
            // A null filter keeps every address; the filter sees the address before it is
            // resolved.
            if (_funcFilter != null && !_funcFilter(strURL))
            {
                return null;
            }
            string strFull = URLHelper.MakeFullResourceURL(_strDocumentBase, strURL, true);
            if (!URLHelper.IsValidURL(strFull))
            {
                return null;
            }
            // Addresses are kept once per full URL, so an address seen again returns the same
            // Link, and its names add to that Link.
            return _linkCollection.Add(strFull);
        }

        private void CloseLink()
        {
            if (_linkCurrent != null && _bIncludeNames)
            {
                // A null separator splits on any whitespace, so runs of blanks and line breaks
                // fold into one space: "  Read\n &amp;  more " becomes "Read & more".
                string strName = string.Join(" ", WebUtility.HtmlDecode(_sbName.ToString()).Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                _linkCurrent.AddName(strName);
            }
            _linkCurrent = null;
            _sbName.Length = 0;
        }

        #endregion
    }
}
