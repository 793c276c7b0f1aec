/*
 * Walks an HtmlAgilityPack tree depth first without recursion and sends each event to every
 * processor in array order before moving on. Text nodes become text blocks and comment nodes
 * become comments or directives. Each element becomes an opening tag, and an element that is not
 * single also gets a closing tag after its children. The parser's tag stack is kept in step: an
 * element is pushed after its open event and popped after its close event. So during OnOpenTag
 * only the element's ancestors are on the stack, and during OnCloseTag the closed element still
 * is. funcKeepGoing is asked before each node, and stopping still closes every open element.
 */
using System;
using System.Collections.Generic;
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
        /// Sends the events of the children of a node; false when keepGoing stopped the walk. The
        /// walk keeps its own stack, so deeply nested pages cannot exhaust the thread's stack.
        /// </summary>
        internal static bool WalkChildren(HtmlNode node, IHTMLParser htmlParser, HTMLTagStack tagStack, IHTMLProcessor[] aProcessors, Func<bool> funcKeepGoing)
        {
            // Holds the elements whose open event has been sent and whose children are being
            // walked, innermost on top; each pop is matched by one close event.
            Stack<HtmlNode> stackOpen = new Stack<HtmlNode>();
            HtmlNode child = node.FirstChild;
            while (true)
            {
                // At the end of a sibling list, the walk closes the innermost open element and
                // carries on with that element's next sibling, or finishes when none is open.
                if (child == null)
                {
                    if (stackOpen.Count == 0)
                    {
                        return true;
                    }
                    HtmlNode nodeClosed = stackOpen.Pop();
                    SendClose(nodeClosed, htmlParser, tagStack, aProcessors);
                    child = nodeClosed.NextSibling;
                    continue;
                }
                // funcKeepGoing is asked once per node visited, not during the closing steps.
                if (!funcKeepGoing())
                {
                    // The open elements are still closed, so processors see balanced tags
                    while (stackOpen.Count > 0)
                    {
                        SendClose(stackOpen.Pop(), htmlParser, tagStack, aProcessors);
                    }
                    return false;
                }
                // Node types other than text, comment and element are passed over without any
                // event.
                switch (child.NodeType)
                {
                    case HtmlNodeType.Text:
                        {
                            string strText = ((HtmlTextNode)child).Text;
                            // Only null or empty text is dropped; text made only of whitespace is
                            // still sent.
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
                            // The walk descends into an element that will get a close; a single
                            // tag moves straight on to its next sibling.
                            if (SendOpen(child, htmlParser, tagStack, aProcessors))
                            {
                                stackOpen.Push(child);
                                child = child.FirstChild;
                                continue;
                            }
                            break;
                        }
                }
                child = child.NextSibling;
            }
        }

        /// <summary>
        /// Sends the opening tag; true when the element has content and a close to follow
        /// </summary>
        private static bool SendOpen(HtmlNode node, IHTMLParser htmlParser, HTMLTagStack tagStack, IHTMLProcessor[] aProcessors)
        {
            ParameterBag bagParameters = new ParameterBag();
            foreach (HtmlAttribute attribute in node.Attributes)
            {
                // When an attribute name repeats, the first value is kept.
                if (!bagParameters.Contains(attribute.Name))
                {
                    bagParameters[attribute.Name] = attribute.Value ?? string.Empty;
                }
            }
            HTMLElementOpen elementOpen = new HTMLElementOpen(node.Name, bagParameters);
            // An element is single when it has no children and either HtmlAgilityPack treats its
            // name as empty or its source ends in "/>". So <br> is single, while <div></div> gets
            // an open and a close with nothing between them.
            bool bSingle = !node.HasChildNodes && (HtmlNode.IsEmptyElement(node.Name) || node.OuterHtml.EndsWith("/>", StringComparison.Ordinal));

            foreach (IHTMLProcessor processor in aProcessors)
            {
                processor.OnOpenTag(htmlParser, elementOpen, bSingle);
            }
            if (bSingle)
            {
                return false;
            }
            // The element is pushed only after every processor has had its open event, which keeps
            // it off the stack during OnOpenTag.
            tagStack.Push(elementOpen);
            return true;
        }

        /// <summary>
        /// Sends the closing tag while the element is still on the tag stack, then takes it off
        /// </summary>
        private static void SendClose(HtmlNode node, IHTMLParser htmlParser, HTMLTagStack tagStack, IHTMLProcessor[] aProcessors)
        {
            HTMLElementClose elementClose = new HTMLElementClose(node.Name);
            foreach (IHTMLProcessor processor in aProcessors)
            {
                processor.OnCloseTag(htmlParser, elementClose);
            }
            tagStack.Pop();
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
            // An unterminated comment keeps everything after "<!--" as its content.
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
                // Leading '<', '!' and '?' and trailing '>' and '?' are stripped, so "<?xml
                // version='1.0'?>" is sent as the directive "xml version='1.0'".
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
