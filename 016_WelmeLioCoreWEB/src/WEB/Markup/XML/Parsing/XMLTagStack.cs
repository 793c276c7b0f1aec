/*
 * Keeps the open XML elements in a list whose end is the innermost element, while the indexer and
 * IndexOf count from the innermost outwards by reversing the index. Push adds a new innermost
 * element, and Pop removes it. The parser's events read this order through the indexer.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
    /// <summary>
    /// The open elements around the current event; index 0 is the innermost
    /// </summary>
    public class XMLTagStack
    {
        #region Fields

        private readonly List<XMLElement> _lstElements = new List<XMLElement>();

        #endregion

        #region Properties

        public int Count
        {
            get { return _lstElements.Count; }
        }

        public XMLElement this[int iIndex]
        {
            // Maps an innermost-first index onto the list: with three elements, index 0 reads list
            // slot 2 and index 2 reads slot 0.
            get { return _lstElements[_lstElements.Count - 1 - iIndex]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The index of the first element from iStart outwards that matches, -1 when none does
        /// </summary>
        public int IndexOf(int iStart, Func<XMLElement, bool> funcMatch)
        {
            // A negative start is raised to 0, and a start at or past Count returns -1 without
            // testing anything.
            for (int iIndex = Math.Max(0, iStart); iIndex < _lstElements.Count; iIndex++)
            {
                if (funcMatch(this[iIndex]))
                {
                    return iIndex;
                }
            }
            return -1;
        }

        internal void Push(XMLElement element)
        {
            _lstElements.Add(element);
        }

        internal void Pop()
        {
            // Pop on an empty stack does nothing rather than throwing.
            if (_lstElements.Count > 0)
            {
                _lstElements.RemoveAt(_lstElements.Count - 1);
            }
        }

        internal void Clear()
        {
            _lstElements.Clear();
        }

        #endregion
    }
}
