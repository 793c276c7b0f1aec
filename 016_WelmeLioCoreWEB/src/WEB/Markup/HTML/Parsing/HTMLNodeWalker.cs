using System;
using HtmlAgilityPack;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
    /// <summary>
    /// Turns an HtmlAgilityPack node tree into processor events in document order
    /// </summary>
    internal static class HTMLNodeWalker
    {
        /// <summary>
        /// Sends the events of the children of a node; false when keepGoing stopped the walk
        /// </summary>
        internal static bool WalkChildren(HtmlNode node, IHTMLParser htmlParser, HTMLTagStack tagStack, IHTMLProcessor[] aProcessors, Func<bool> funcKeepGoing)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (!funcKeepGoing())
                {
                    return false;
                }
                switch (child.NodeType)
                {
                    case HtmlNodeType.Text:
                        {
                            string strText = ((HtmlTextNode)child).Text;
                            if (!string.IsNullOrEmpty(strText))
                            {
                                HTMLElementText elementText = new HTMLElementText(strText);
                                foreach (IHTMLProcessor processor in aProcessors)
                                {
                                    processor.OnTextBlock(htmlParser, elementText);
                                }
                            }
                            break;
                        }
                    case HtmlNodeType.Comment:
                        {
                            SendComment(((HtmlCommentNode)child).Comment, htmlParser, aProcessors);
                            break;
                        }
                    case HtmlNodeType.Element:
                        {
                            if (!WalkElement(child, htmlParser, tagStack, aProcessors, funcKeepGoing))
                            {
                                return false;
                            }
                            break;
                        }
                }
            }
            return true;
        }

        private static bool WalkElement(HtmlNode node, IHTMLParser htmlParser, HTMLTagStack tagStack, IHTMLProcessor[] aProcessors, Func<bool> funcKeepGoing)
        {
            ParameterBag bagParameters = new ParameterBag();
            foreach (HtmlAttribute attribute in node.Attributes)
            {
                if (!bagParameters.Contains(attribute.Name))
                {
                    bagParameters[attribute.Name] = attribute.Value ?? string.Empty;
                }
            }
            HTMLElementOpen elementOpen = new HTMLElementOpen(node.Name, bagParameters);
            bool bSingle = !node.HasChildNodes && (HtmlNode.IsEmptyElement(node.Name) || node.OuterHtml.EndsWith("/>", StringComparison.Ordinal));

            foreach (IHTMLProcessor processor in aProcessors)
            {
                processor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
            if (bSingle)
            {
                return true;
            }

            tagStack.Push(elementOpen);
            bool bGoing = WalkChildren(node, htmlParser, tagStack, aProcessors, funcKeepGoing);
            HTMLElementClose elementClose = new HTMLElementClose(node.Name);
            foreach (IHTMLProcessor processor in aProcessors)
            {
                processor.OnCloseTag(htmlParser, elementClose);
            }
            tagStack.Pop();
            return bGoing;
        }

        /// <summary>
        /// "&lt;!-- x --&gt;" is a comment with content " x "; "&lt;!DOCTYPE html&gt;" is a
        /// directive with content "DOCTYPE html"
        /// </summary>
        private static void SendComment(string strComment, IHTMLParser htmlParser, IHTMLProcessor[] aProcessors)
        {
            if (string.IsNullOrEmpty(strComment))
            {
                return;
            }
            if (strComment.StartsWith("<!--", StringComparison.Ordinal))
            {
                string strContent = strComment.Substring(4);
                if (strContent.EndsWith("-->", StringComparison.Ordinal))
                {
                    strContent = strContent.Substring(0, strContent.Length - 3);
                }
                HTMLElementText elementComment = new HTMLElementText(strContent);
                foreach (IHTMLProcessor processor in aProcessors)
                {
                    processor.OnComment(htmlParser, elementComment);
                }
            }
            else
            {
                string strContent = strComment.TrimStart('<', '!', '?').TrimEnd('>', '?');
                HTMLElementText elementDirective = new HTMLElementText(strContent);
                foreach (IHTMLProcessor processor in aProcessors)
                {
                    processor.OnDirective(htmlParser, elementDirective);
                }
            }
        }
    }
}
