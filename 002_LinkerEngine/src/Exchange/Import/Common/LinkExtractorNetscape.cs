/*
 * Reads a Netscape bookmark HTML file into a LinkExCollection from parser callbacks. The text of
 * an H3 heading becomes a folder name, pushed when the heading closes and popped when a DL closes.
 * Each accepted A tag adds a link that carries the current folder path and its comma-split TAGS
 * attribute. Text between tags gathers in a buffer that every close tag empties, so a link's name
 * is the text read since the last close tag. Text after a DD tag becomes the description of the
 * most recent accepted link.
 */
namespace Linker.Engine.Exchange.Import.Common
{    
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using WelmeLio.Core.WEB.Markup.HTML.Constant;
    using WelmeLio.Core.WEB.Markup.HTML.Elements;
    using WelmeLio.Core.WEB.Markup.HTML.Interface;
    using WelmeLio.Core.WEB.Common;
    using Linker.Engine.Exchange.Model;
    
    public class LinkExtractorNetscape : IHTMLProcessor
    {
        private readonly LinkExCollection _linkExCollection;
        private readonly Func<string, bool> _funcFilter;
        private readonly Stack<string> _pathCurrent = new Stack<string>();
        private readonly StringBuilder _sbLinkText = new StringBuilder();
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        /// <summary>
        /// The link that a following DD description applies to; it is null after a rejected A or
        /// after an H3.
        /// </summary>
        private LinkEx _linkExCurrent;
        private TagID _lastOpenTagId;
        private const string ATAG_HREF = "HREF";
        private const string ATAG_TAGS = "TAGS";

        public LinkExtractorNetscape(LinkExCollection linkExCollection) 
            : this(linkExCollection, null)
        {
        }
        
        public LinkExtractorNetscape(LinkExCollection linkExCollection, Func<string,bool> funcFilter)
        {
            _linkExCollection = linkExCollection;
            _funcFilter = funcFilter;
        }

        #region IHTMLProcessor Members        
        
        public void OnBegin( IHTMLParser htmlParser)
        {
            _lastOpenTagId = TagID.Undefined;
            _pathCurrent.Clear();
            _sbLinkText.Length = 0;
        }

        public void OnEnd(IHTMLParser htmlParser )
        {
            _lastOpenTagId = TagID.Undefined;
            _pathCurrent.Clear();
            _sbLinkText.Length = 0;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            switch (elementOpen.NameID)
            {
                case TagID.TagA:
                    // Cleared first so that, if the URL is rejected, later name or description
                    // text does not land on the previous link.
                    _linkExCurrent = null;
                    string strURL = _textDecoder.Decode(elementOpen.ParsedParameters[ATAG_HREF]);
                    if ((!string.IsNullOrEmpty(strURL)) && FilterURL(strURL))
                    {
                        string strTags = elementOpen.ParsedParameters[ATAG_TAGS];

                        _linkExCurrent = _linkExCollection.Add(strURL);
                        if (_pathCurrent.Count > 0)
                        {
                            // A stack enumerates top first; Reverse gives root-first order, so
                            // Work then Tools yields "Work/Tools".
                            _linkExCurrent.Folders.Add(string.Join("/",_pathCurrent.Reverse())); 
                        }

                        if (!string.IsNullOrEmpty(strTags))
                        {
                            // Tags are split on commas only; for example, "a,b" gives a and b.
                            _linkExCurrent.Tags.Add(strTags.Split(new[] { ',' }));
                        }
                    }
                    break;
                case TagID.TagH3:
                    // A folder heading ends the previous link, so its description is not applied there.
                    _linkExCurrent = null;
                    break;
                case TagID.TagDL:
                default:
                    break;
            }
            _lastOpenTagId = elementOpen.NameID;
        }

        public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText)
        {
            // DD text is decoded and applied at once rather than buffered.
            if (_lastOpenTagId == TagID.TagDD)
            {
                string strBuffer = _textDecoder.Decode(elementText.Content);
                if (!string.IsNullOrEmpty(strBuffer))
                {
                    _linkExCurrent?.MetaData.SetValue(MetaID.PageDescription, strBuffer);
                }
            }
            else
            {
                // Raw text is kept here and decoded once, in CloseBuffer.
                _sbLinkText.Append(elementText.Content);
            }
        }

        public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            string strBuffer;
            switch (elementClose.NameID)
            {
                case TagID.TagA:
                    if (_linkExCurrent != null)
                    {
                        _linkExCurrent.Name = CloseBuffer();
                    }
                    break;
                case TagID.TagDL:
                    // The pop is guarded because the outermost DL closes with no folder on the
                    // stack.
                    if (_pathCurrent.Count > 0)
                    {
                        _pathCurrent.Pop();
                    }
                    break;
                case TagID.TagH3:
                    // A heading's text becomes a folder name only once the H3 closes.
                    strBuffer = CloseBuffer();
                    if (!string.IsNullOrEmpty(strBuffer))
                    {
                        _pathCurrent.Push(strBuffer);
                    }
                    break;
                default:
                    break;
            }
            // Emptied after every close tag, so the buffer only holds text read since the last
            // close.
            _sbLinkText.Length = 0;
        }

        public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        #endregion

        /// <summary>
        /// Opens the file as text and checks its first line; the reader is disposed on return.
        /// </summary>
        public static bool IsNetScapeBookmarksFile(string fileName)
        {
            using (StreamReader sr = File.OpenText(fileName))
            {
                bool result = IsNetScapeBookmarksFile(sr);
                return result;
            }
        }

        /// <summary>
        /// Reads one line from the reader, consuming it. Returns true when that line contains the
        /// marker in any letter case, and false at end of input or on any read exception.
        /// </summary>
        public static bool IsNetScapeBookmarksFile(TextReader textReader)
        {
            try
            {
                string strFirst = textReader.ReadLine();
                return strFirst != null && (strFirst.IndexOf("NETSCAPE-Bookmark-file", StringComparison.OrdinalIgnoreCase) != -1);
            }
            catch
            {
                
            }
            return false;
        }

        private bool FilterURL(string strURL)
        {
            if (string.IsNullOrEmpty(strURL))
            {
                return false;
            }

            if (!URLHelper.IsValidURL(strURL))
            {
                return false;
            }

            if (null == _funcFilter)
            {
                return true;
            }

            return _funcFilter(strURL);
        }

        /// <summary>
        /// Returns the buffered text decoded and empties the buffer; an empty buffer yields ""
        /// without decoding.
        /// </summary>
        private string CloseBuffer()
        {
            if (0 == _sbLinkText.Length)
            {
                return string.Empty;
            }

            string result = _sbLinkText.ToString();

            _sbLinkText.Length = 0;

            return _textDecoder.Decode(result);
        }
        
    }
}
