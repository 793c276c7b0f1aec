/*
 * Reads a Linkman-style XML bookmark export into a LinkExCollection as the parser reports tags and
 * text. A node element's type attribute decides what the following text means. Titles of folder
 * nodes go on a path stack, while a link node's tit, url, des, com and rat texts are held in
 * fields until the node closes. At that close, a link whose URL passed the filter is added with
 * the joined folder path and any description, rating and note. OnBegin and OnEnd reset all state,
 * so one instance can process several documents in turn.
 */
namespace Linker.Engine.Exchange.Import.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WelmeLio.Core.WEB.Markup.XML.Elements;
    using WelmeLio.Core.WEB.Markup.XML.Interface;
    using WelmeLio.Core.WEB.Common;
    using Linker.Engine.Exchange.Model;
    
    public class LinkExtractorLinkman : IXMLProcessor
    {
        private readonly LinkExCollection _linkExCollection;
        private readonly Func<string, bool> _funcFilter;
        /// <summary>
        /// Holds the folder titles of the open folder nodes, innermost on top.
        /// </summary>
        private readonly Stack<string> _pathCurrent = new Stack<string>();
        private readonly HTMLTextDecoder _textDecoder = new HTMLTextDecoder();
        /// <summary>
        /// Name of the most recently opened element; text blocks are routed by it.
        /// </summary>
        private string _lastOpenTag;
        /// <summary>
        /// Lower-cased type of the current node, compared against "folder".
        /// </summary>
        private string _lastNodeType;
        private string _linkTitle;
        private string _linkURL;
        private string _linkDescription;
        private string _linkNote;
        private string _linkRating;
        
        public LinkExtractorLinkman(LinkExCollection linkExCollection) 
            : this(linkExCollection, null)
        {
        }

        public LinkExtractorLinkman(LinkExCollection linkExCollection, Func<string, bool> funcFilter)
        {
            _linkExCollection = linkExCollection;
            _funcFilter = funcFilter;
        }
        
        #region IXMLProcessor Members
        
        public void OnBegin(IXMLParser xmlParser)
        {
            _lastOpenTag = null;
            _pathCurrent.Clear();
            ResetCurrentLink();
        }

        public void OnEnd( IXMLParser xmlParser)
        {
            _lastOpenTag = null;
            _pathCurrent.Clear();
            ResetCurrentLink();
        }

        public void OnOpenTag( IXMLParser xmlParser, XMLElementOpen elementOpen, bool bSingle )
        {
            switch( elementOpen.Name )
            {
                case "tit":    // no more actions
                case "url":
                    break;
                case "node":
                    // A new node discards any fields left over from the previous one.
                    _lastNodeType = elementOpen.ParsedParamters["type"].ToLower();
                    ResetCurrentLink();
                    break;
                default:
                    break;
            }

            _lastOpenTag = elementOpen.Name;
        }

        public void OnTextBlock( IXMLParser xmlParser, XMLElementText elementText )
        {
            // Text is decoded before routing, so entities in titles and URLs are resolved.
            string strBuffer = _textDecoder.Decode(elementText.Content);

            switch (_lastOpenTag)
            {
                case "tit":
                    if (_lastNodeType == "folder")
                    {
                        _pathCurrent.Push(strBuffer);
                    }
                    else
                    {
                        _linkTitle = strBuffer;
                    }
                    break;
                case "url":
                    // A URL that is empty, invalid or rejected by the filter is not stored, and
                    // the whole node is then skipped when it closes.
                    if (FilterURL(strBuffer))
                    {
                        _linkURL = strBuffer;
                    }
                    break;
                case "des":
                    _linkDescription = strBuffer;
                   break;
                case "com":
                    _linkNote = strBuffer;
                    break;
                case "rat":
                    _linkRating = strBuffer;
                    break;
                default:
                    break;
            }
        }

        public void OnCloseTag( IXMLParser xmlParser, XMLElementClose elementClose)
        {
            switch (elementClose.Name)
            {
                case "tit":    // no more actions
                case "url":
                    break;
                case "node":
                    if (_lastNodeType == "folder")
                    {
                        if (_pathCurrent.Count>0)
                        {
                            _pathCurrent.Pop();
                        }
                    }
                    else
                    {
                        // A node with no accepted URL adds nothing.
                        if (!string.IsNullOrEmpty(_linkURL))
                        {
                            LinkEx linkEx = _linkExCollection.Add(_linkURL);
                            linkEx.Name = _linkTitle;

                            if (_pathCurrent.Count > 0)
                            {
                                // A stack enumerates top first, so Reverse gives root-first order:
                                // pushing Work then Tools gives "Work/Tools".
                                linkEx.Folders.Add(string.Join("/", _pathCurrent.Reverse()));    
                            }

                            if (!string.IsNullOrEmpty(_linkDescription))
                            {
                                linkEx.MetaData.SetValue(MetaID.PageDescription, _linkDescription);
                            }

                            // A rating that does not parse as an integer, such as "high", is
                            // dropped without error.
                            if (!string.IsNullOrEmpty(_linkRating))
                            {
                                int iRating;
                                if (int.TryParse(_linkRating, out iRating))
                                {
                                    linkEx.MetaData.SetValue(MetaID.PageRating, iRating);
                                }
                            }

                            if (!string.IsNullOrEmpty(_linkNote))
                            {
                                linkEx.MetaData.SetValue(MetaID.PageNote, _linkNote);
                            }
                        }
                    }
                    // Clears the link fields for the next node, then restores the enclosing node's
                    // type. This way, when a folder that contains links closes, its own close
                    // still sees "folder" and pops its title.
                    ResetCurrentLink();
                    UpdateLastNodeType(xmlParser);
                    break;
                default:
                    break;
            }
        }

        public void OnDirective( IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        public void OnComment( IXMLParser xmlParser, XMLElementText elementText)
        {
        }

        
        #endregion

        /// <summary>
        /// Empty or invalid URLs fail. With no filter every valid URL passes; otherwise the filter
        /// decides.
        /// </summary>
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
        /// Searches the parser's tag stack from index 1 for an element named node and takes its
        /// type. If no such element is found, or the entry is not an open element, the type stays
        /// as it was.
        /// </summary>
        private void UpdateLastNodeType(IXMLParser xmlParser)
        {
            int idx = xmlParser.TagStack.IndexOf(1, element => element.Name == "node");
            if (idx != -1)
            {
                XMLElementOpen eo = xmlParser.TagStack[idx] as XMLElementOpen;
                if (eo != null)
                {
                    _lastNodeType = eo.ParsedParamters["type"].ToLower();
                }
            }
        }

        private void ResetCurrentLink()
        {
            _linkTitle = null;
            _linkURL = null;
            _linkDescription = null;
            _linkRating = null;
            _linkNote = null;
        }

    }
}
