/*
 * Replays a built HTMLDocument tree as IHTMLProcessor calls in document order, so processors
 * written for a parser can run over a finished tree. PumpProcessor resets the state and hands the
 * root to PumpChildren. PumpChildren walks the tree with an explicit stack, pushing each
 * non-single element onto TagStack after its open event and popping it after its close event.
 * _iContentDepth rises when the walk enters the document's ContentNode and falls when it leaves
 * it, and processors read it through InContent. The tag stack and depth are fields, so one walk
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
{
    /// <summary>
    /// Replays an HTMLDocument as parser events, telling the processor whether the current event
    /// lies inside the document's content node
    /// </summary>
    public class HTMLNodeIterator : IHTMLParser
    {
        #region Fields

        private readonly HTMLDocument _htmlDocument;
        private readonly HTMLTagStack _tagStack = new HTMLTagStack();
        /// <summary>
        /// Above zero only between the content node's open and close events; with ContentNode null
        /// it stays zero, so InContent is then false for every event.
        /// </summary>
        private int _iContentDepth;

        #endregion

        #region Constructors

        public HTMLNodeIterator(HTMLDocument htmlDocument)
        {
            _htmlDocument = htmlDocument;
        }

        #endregion

        #region Properties

        public HTMLTagStack TagStack
        {
            get { return _tagStack; }
        }

        /// <summary>
        /// True while the events come from inside the content node (not its own tags)
        /// </summary>
        public bool InContent
        {
            get { return _iContentDepth > 0 || _htmlDocument.ContentNode == _htmlDocument.Root; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sends the events of the whole document (no OnBegin or OnEnd); funcKeepGoing is asked
        /// before each node
        /// </summary>
        public void PumpProcessor(IHTMLProcessor htmlProcessor, Func<bool> funcKeepGoing)
        {
            _tagStack.Clear();
            _iContentDepth = 0;
            PumpChildren(_htmlDocument.Root, htmlProcessor, funcKeepGoing ?? (() => true));
            _tagStack.Clear();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Walks the tree with its own stack, so deeply nested pages cannot exhaust the thread's
        /// stack; a stop still closes the open elements
        /// </summary>
        private void PumpChildren(HTMLNode node, IHTMLProcessor htmlProcessor, Func<bool> funcKeepGoing)
        {
            Stack<KeyValuePair<HTMLNode, int>> stackOpen = new Stack<KeyValuePair<HTMLNode, int>>();
            HTMLNode nodeParent = node;
            int iIndex = 0;
            bool bGoing = true;
            while (true)
            {
                // Either the children are used up or a stop was asked for, so nodeParent is closed
                // and its parent resumes at the saved index; once stackOpen is empty, nodeParent
                // is the root, which has no tags, and the walk ends.
                if (!bGoing || iIndex >= nodeParent.Children.Count)
                {
                    if (stackOpen.Count == 0)
                    {
                        return;
                    }
                    HTMLNode nodeClosed = nodeParent;
                    // Depth falls before OnCloseTag, so the content node's closing tag lies
                    // outside the content, like its opening tag, which is sent before the depth
                    // rises.
                    if (nodeClosed == _htmlDocument.ContentNode)
                    {
                        _iContentDepth--;
                    }
                    htmlProcessor.OnCloseTag(this, new HTMLElementClose(nodeClosed.Element.Name));
                    // Popped after the call, so the closed element is still on TagStack while
                    // processors handle it, as IHTMLProcessor promises.
                    _tagStack.Pop();
                    KeyValuePair<HTMLNode, int> kvpParent = stackOpen.Pop();
                    nodeParent = kvpParent.Key;
                    iIndex = kvpParent.Value;
                    continue;
                }
                // After a stop, funcKeepGoing is not asked again; the loop only unwinds, sending a
                // close event for each open element so processors see balanced tags.
                if (!funcKeepGoing())
                {
                    bGoing = false;
                    continue;
                }
                HTMLNode child = nodeParent.Children[iIndex++];
                switch (child.NodeKind)
                {
                    case HTMLNode.Kind.Text:
                        htmlProcessor.OnTextBlock(this, child.Text);
                        break;
                    case HTMLNode.Kind.Comment:
                        htmlProcessor.OnComment(this, child.Text);
                        break;
                    case HTMLNode.Kind.Directive:
                        htmlProcessor.OnDirective(this, child.Text);
                        break;
                    case HTMLNode.Kind.Element:
                        htmlProcessor.OnOpenTag(this, child.Element, child.Single);
                        if (!child.Single)
                        {
                            _tagStack.Push(child.Element);
                            if (child == _htmlDocument.ContentNode)
                            {
                                _iContentDepth++;
                            }
                            // Saves the parent with the next sibling's index (iIndex was already
                            // advanced) and descends. Single elements get no entry and their
                            // children are not visited. For example, a root holding
                            // div(content)[text] gives open div (InContent false), text (true),
                            // close div (false).
                            stackOpen.Push(new KeyValuePair<HTMLNode, int>(nodeParent, iIndex));
                            nodeParent = child;
                            iIndex = 0;
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
