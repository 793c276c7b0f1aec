using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document;

namespace WelmeLio.Core.WEB.Markup.HTML.Meta
{
    /// <summary>
    /// Chooses the element holding the main content of a page while the builder builds it, from
    /// the figures of MetaContentTagCount and MetaContentSize (which must run before the builder).
    /// The element whose own paragraphs hold the most link-free text wins; article and main count
    /// extra, and a high share of link text counts against. Disposing ends the analysis and marks
    /// the winner (else the body) as the document's ContentNode.
    /// </summary>
    public class MetaContentAnalyser : IDisposable
    {
        #region Fields

        private static readonly HashSet<string> _setIgnored = new HashSet<string>(StringComparer.Ordinal)
        {
            "a", "span", "b", "i", "em", "strong", "p", "script", "style", "head", "nav", "aside", "footer", "header", "form"
        };

        private readonly HTMLDocumentBuilder _builder;
        private HTMLNode _nodeBest;
        private double _dblBestScore;
        private HTMLNode _nodeBody;
        private bool _bDisposed;

        #endregion

        #region Constructors

        public MetaContentAnalyser(HTMLDocumentBuilder builder)
        {
            _builder = builder;
            _builder.ElementClosed += OnElementClosed;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (_bDisposed)
            {
                return;
            }
            _bDisposed = true;
            _builder.ElementClosed -= OnElementClosed;
            _builder.Document.ContentNode = _nodeBest ?? _nodeBody ?? _builder.Document.Root;
        }

        #endregion

        #region Implementation

        private void OnElementClosed(HTMLNode node)
        {
            string strName = node.Element.Name;
            if (node.Element.NameID == TagID.BODY)
            {
                _nodeBody = node;
            }
            if (_setIgnored.Contains(strName))
            {
                return;
            }
            double dblScore = Score(node);
            if (dblScore > _dblBestScore)
            {
                _dblBestScore = dblScore;
                _nodeBest = node;
            }
        }

        private static double Score(HTMLNode node)
        {
            Dictionary<string, int> dictMeta = node.Element.Meta;
            int iParagraphText = Get(dictMeta, MetaContentKeys.ParagraphText);
            if (iParagraphText == 0)
            {
                return 0;
            }
            int iText = Get(dictMeta, MetaContentKeys.Text);
            int iLinkText = Get(dictMeta, MetaContentKeys.LinkText);
            double dblScore = iParagraphText + 25 * Get(dictMeta, MetaContentKeys.Paragraphs);
            if (node.Element.Name == "article" || node.Element.Name == "main")
            {
                dblScore *= 1.3;
            }
            if (iText > 0)
            {
                dblScore *= 1.0 - (double)iLinkText / iText;
            }
            return dblScore;
        }

        private static int Get(Dictionary<string, int> dictMeta, string strKey)
        {
            int iValue;
            return dictMeta.TryGetValue(strKey, out iValue) ? iValue : 0;
        }

        #endregion
    }
}
