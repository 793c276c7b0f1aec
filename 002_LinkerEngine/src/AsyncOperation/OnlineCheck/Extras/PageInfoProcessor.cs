/*
 * Gathers page details into a PageInfo while an HTML parser walks a page and calls back through
 * IHTMLProcessor. Opening tags flag head and body and send meta and link tags to ProcessMeta and
 * ProcessLink. Text is collected while a title is open, and the cleaned title is stored when it
 * closes. At the end, one icon is chosen from those found and the per-page state is released. Meta
 * values go into PageInfo.MetaData and link targets into PageInfo.LinkData, with relative URLs
 * made absolute against the page's response URL. OnBegin must run first, because the title buffer
 * and icon list are created there.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Text;
using WelmeLio.Core.Text.Cleaner;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.ImageIcons;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace Linker.Engine.AsyncOperation.OnlineCheck.Extras
{
    public class PageInfoProcessor : IHTMLProcessor
    {
        /// <summary>
        /// Shared with the owning result, which reads it after the parse; it is set once, at
        /// construction.
        /// </summary>
        private readonly PageInfo _pageInfo;

        /// <summary>
        /// Per-parse state: created in OnBegin and set to null in OnEnd, so OnBegin must run again
        /// before the next page.
        /// </summary>
        private StringBuilder _sbBuffer;
        private List<ImageIcon> _listIcons;

        /// <summary>
        /// _cleanerSpace cleans the title and single-valued meta text; _cleanerWord cleans only the
        /// accumulated article:tag values.
        /// </summary>
        private readonly TextCleanerSpace _cleanerSpace = new TextCleanerSpace(" ");
        private readonly TextCleanerWord _cleanerWord = new TextCleanerWord(" ");
        /// <summary>
        /// Passed to every URLHelper.MakeFullResourceURL call in this class, and it never changes
        /// from true.
        /// </summary>
        private readonly bool _useHostSchemaIfOpen = true;

        #region Construction

        internal PageInfoProcessor(PageInfo linkEdit)
        {
            _pageInfo = linkEdit;
        }

        #endregion

        #region Properties

        public PageInfo PageInfo
        {
            get { return _pageInfo; }
        }

        #endregion

        #region IHTMLAnalyser Members

        public void OnBegin(IHTMLParser htmlParser)
        {
            _sbBuffer = new StringBuilder();
            _listIcons = new List<ImageIcon>();
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            // Without a PageInfo, every callback returns at once and nothing is recorded.
            if (_pageInfo == null) return;
            switch (elementOpen.NameID)
            {
                // HeadDetected and BodyDetected are set when the tag opens; no closing tag clears
                // them.
                case TagID.HEAD:
                    {
                        _pageInfo.HeadDetected = true;
                        break;
                    }
                case TagID.BODY:
                    {
                        _pageInfo.BodyDetected = true;
                        break;
                    }
                case TagID.META:
                    {
                        ProcessMeta(elementOpen.ParsedParameters);
                        break;
                    }
                case TagID.LINK:
                    {
                        ProcessLink(elementOpen.ParsedParameters);
                        break;
                    }
                // Opening a title clears the buffer, so only that title's text is collected; text
                // from an earlier title is dropped.
                case TagID.TITLE:
                    {
                        _sbBuffer.Length = 0;
                        break;
                    }
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_pageInfo == null) return;
            // Text is appended for as long as TITLE is anywhere on the tag stack, so a title that
            // arrives in several text blocks is joined into one string.
            if (htmlParser.TagStack.Contains(TagID.TITLE))
            {
                _sbBuffer.Append(elementText.Content);
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_pageInfo == null) return;
            switch (elementClose.NameID)
            {
                case TagID.BODY:
                    {
                        break;
                    }
                case TagID.TITLE:
                    {
                        // The title is stored only when HEAD sits second from the top of the tag
                        // stack. For example, with a stack of HTML, HEAD, TITLE the count is 3 and
                        // HEAD is at index 1, which equals 3 minus 2. A title nested elsewhere
                        // leaves PageName unchanged, and a later title that qualifies overwrites
                        // an earlier one.
                        if (htmlParser.TagStack.IndexOf(TagID.HEAD) == htmlParser.TagStack.Count - 2)
                        {
                            // Entities are decoded before the space cleaner runs, so text such as
                            // &amp; becomes & before the whitespace is normalised.
                            string strData = _cleanerSpace.CleanText(WebUtility.HtmlDecode(_sbBuffer.ToString()));
                            _pageInfo.PageName = strData;
                        }
                        break;
                    }
            }
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        { }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        { }

        /// <summary>
        /// Icons from every icon link are sorted by a comparer given a 32 by 32 target size, and
        /// only the first after sorting is kept, as an absolute URL under the LinkData key icon.
        /// When the page has no icon links, LinkData gets no icon entry.
        /// </summary>
        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_listIcons != null && _listIcons.Count > 0)
            {
                _listIcons.Sort(new ImageIconComparer(new Size(32, 32)));
                ImageIcon iconFirst = _listIcons[0];
                _pageInfo.LinkData["icon"] = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, iconFirst.Location, _useHostSchemaIfOpen);
            }

            _sbBuffer = null;
            _listIcons = null;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Maps a meta tag's name, or its property when name is empty, to a MetaData key after
        /// lowering its case; an unlisted name leaves the key empty and nothing is stored. The
        /// content attribute is stored in one of three ways. article:tag values are decoded,
        /// word-cleaned and appended. Values of url, identifier-url, og:url and og:image become
        /// absolute URLs. Every other value is decoded and space-cleaned.
        /// </summary>
        private void ProcessMeta(ParameterBag parsedParameters)
        {
            string strMetaTag = string.Empty;
            bool bMultipe = false;
            bool bLink = false;
            string strName = parsedParameters["name"];
            if (string.IsNullOrEmpty(strName))
            {
                strName = parsedParameters["property"];
            }
            switch (strName.ToLower())
            {
                case "keywords":
                    {
                        strMetaTag = "keywords";
                        break;
                    }
                case "description":
                    {
                        strMetaTag = "description";
                        break;
                    }
                case "subject":
                    {
                        strMetaTag = "subject";
                        break;
                    }
                case "copyright":
                    {
                        strMetaTag = "copyright";
                        break;
                    }
                case "language":
                    {
                        strMetaTag = "language";
                        break;
                    }
                case "revised":
                    {
                        strMetaTag = "revised";
                        break;
                    }
                case "abstract":
                    {
                        strMetaTag = "abstract";
                        break;
                    }
                case "topic":
                    {
                        strMetaTag = "topic";
                        break;
                    }
                case "summary":
                    {
                        strMetaTag = "summary";
                        break;
                    }
                case "classification":
                    {
                        strMetaTag = "classification";
                        break;
                    }
                case "author":
                    {
                        strMetaTag = "author";
                        break;
                    }
                case "designer":
                    {
                        strMetaTag = "designer";
                        break;
                    }
                case "reply-to":
                    {
                        strMetaTag = "email";
                        break;
                    }
                case "owner":
                    {
                        strMetaTag = "owner";
                        break;
                    }
                case "directory":
                    {
                        strMetaTag = "directory";
                        break;
                    }
                case "category":
                    {
                        strMetaTag = "category";
                        break;
                    }
                case "coverage":
                    {
                        strMetaTag = "coverage";
                        break;
                    }
                case "distribution":
                    {
                        strMetaTag = "distribution";
                        break;
                    }
                case "rating":
                    {
                        strMetaTag = "rating";
                        break;
                    }
                case "revisit-after":
                    {
                        strMetaTag = "revisit-after";
                        break;
                    }
                case "url":
                    {
                        strMetaTag = "url";
                        bLink = true;
                        break;
                    }
                case "identifier-url":
                    {
                        strMetaTag = "identifier-url";
                        bLink = true;
                        break;
                    }
                case "article:published_time":
                    {
                        strMetaTag = "published_time";
                        break;
                    }
                case "article:modified_time":
                    {
                        strMetaTag = "modified_time";
                        break;
                    }
                case "article:expiration_time":
                    {
                        strMetaTag = "expiration_time";
                        break;
                    }
                case "article:author":
                    {
                        strMetaTag = "author";
                        break;
                    }
                case "article:section":
                    {
                        strMetaTag = "section";
                        break;
                    }
                case "article:tag":
                    {
                        strMetaTag = "tags";
                        bMultipe = true;
                        break;
                    }
                case "og:title":
                    {
                        strMetaTag = "title";
                        break;
                    }
                case "og:type":
                    {
                        strMetaTag = "type";
                        break;
                    }
                case "og:site_name":
                    {
                        strMetaTag = "site_name";
                        break;
                    }
                case "og:description":
                    {
                        strMetaTag = "distribution";
                        break;
                    }
                case "og:email":
                    {
                        strMetaTag = "email";
                        break;
                    }
                case "og:phone_number":
                    {
                        strMetaTag = "phone_number";
                        break;
                    }
                case "og:fax_number":
                    {
                        strMetaTag = "fax_number";
                        break;
                    }
                case "og:latitude":
                    {
                        strMetaTag = "latitude";
                        break;
                    }
                case "og:longitude":
                    {
                        strMetaTag = "longitude";
                        break;
                    }
                case "og:street-address":
                    {
                        strMetaTag = "street-address";
                        break;
                    }
                case "og:locality":
                    {
                        strMetaTag = "locality";
                        break;
                    }
                case "og:region":
                    {
                        strMetaTag = "region";
                        break;
                    }
                case "og:postal-code":
                    {
                        strMetaTag = "postal-code";
                        break;
                    }
                case "og:country-name":
                    {
                        strMetaTag = "country-name";
                        break;
                    }
                case "og:url":
                    {
                        strMetaTag = "url";
                        bLink = true;
                        break;
                    }
                case "og:image":
                    {
                        strMetaTag = "image";
                        bLink = true;
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(strMetaTag))
            {
                string strContent = parsedParameters["content"];
                if (!string.IsNullOrEmpty(strContent))
                {
                    // The existing value is read first so repeated tags accumulate rather than
                    // replace: two article:tag metas with contents a and b give "a, b".
                    if (bMultipe)
                    {
                        string strExisting = _pageInfo.MetaData[strMetaTag];
                        strContent = _cleanerWord.CleanText(WebUtility.HtmlDecode(strContent));
                        if (string.IsNullOrEmpty(strExisting))
                        {
                            _pageInfo.MetaData[strMetaTag] = strContent;
                        }
                        else
                        {
                            _pageInfo.MetaData[strMetaTag] = strExisting + ", " + strContent;
                        }
                    }
                    else
                    {
                        // Single-valued keys are written only when absent, so the first occurrence
                        // wins. Several names share a key: a page with an author meta followed by
                        // article:author keeps the author content, and url followed by og:url
                        // keeps the url content.
                        if (!_pageInfo.MetaData.Contains(strMetaTag))
                        {
                            if (bLink)
                            {
                                // Link values are made absolute against ResponseUrl instead of
                                // being decoded and cleaned.
                                strContent = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, strContent, _useHostSchemaIfOpen);
                            }
                            else
                            {
                                strContent = _cleanerSpace.CleanText(WebUtility.HtmlDecode(strContent));
                            }
                            _pageInfo.MetaData[strMetaTag] = strContent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the rel attribute in lower case and maps a few relations to LinkData keys: an RSS
        /// alternate gives rss, index gives index, canonical gives original, and pingback gives
        /// pingback. Icon relations add their parsed icons to the list that OnEnd sorts. The other
        /// listed relations, like any unlisted one, store nothing.
        /// </summary>
        private void ProcessLink(ParameterBag parsedParameters)
        {
            string strTag = string.Empty;
            bool bOverwrite = false;

            switch (parsedParameters["rel"].ToLower())
            {
                case "me":
                    {
                        break;
                    }
                case "shortlink":
                    {
                        break;
                    }
                case "archives":
                    {
                        break;
                    }
                case "start":
                    {
                        break;
                    }
                case "prev":
                    {
                        break;
                    }
                case "next":
                    {
                        break;
                    }
                case "search":
                    {
                        break;
                    }
                case "self":
                    {
                        break;
                    }
                case "first":
                    {
                        break;
                    }
                case "previous":
                    {
                        break;
                    }
                case "last":
                    {
                        break;
                    }
                // Only alternates with type application/rss+xml are kept; any other type leaves
                // the tag empty.
                case "alternate":
                    {
                        string strType = parsedParameters["type"].ToLower();
                        switch (strType)
                        {
                            case "application/rss+xml":
                                {
                                    strTag = "rss";
                                    break;
                                }
                        }
                        break;
                    }
                case "icon":
                case "fluid-icon":
                case "shortcut icon":
                    {
                        // AddRange takes every icon that ImageIconParser returns for this element,
                        // so that OnEnd can choose among all of them.
                        _listIcons.AddRange(ImageIconParser.ParseElement(parsedParameters));
                        break;
                    }
                case "index":
                    {
                        strTag = "index";
                        break;
                    }
                case "canonical":
                    {
                        strTag = "original";
                        break;
                    }
                case "pingback":
                    {
                        strTag = "pingback";
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(strTag))
            {
                string strData = parsedParameters["href"];
                // bOverwrite is never set to true, so the href is stored only while the key is
                // absent and the first matching link wins; an empty href stores nothing.
                if (!string.IsNullOrEmpty(strData) && (!_pageInfo.LinkData.Contains(strTag)) | bOverwrite)
                {
                    strData = URLHelper.MakeFullResourceURL(_pageInfo.ResponseUrl, strData, _useHostSchemaIfOpen);
                    _pageInfo.LinkData[strTag] = strData;
                }
            }
        }

        #endregion
    }
}
