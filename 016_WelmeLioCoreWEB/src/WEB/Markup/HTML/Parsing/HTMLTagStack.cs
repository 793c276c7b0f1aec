using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
    /// <summary>
    /// The open elements around the current event; index 0 is the outermost
    /// </summary>
    public class HTMLTagStack
    {
        #region Fields

        private readonly List<HTMLElementOpen> _lstElements = new List<HTMLElementOpen>();

        #endregion

        #region Properties

        public int Count
        {
            get { return _lstElements.Count; }
        }

        public HTMLElementOpen this[int iIndex]
        {
            get { return _lstElements[iIndex]; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True when an element with this ID is open
        /// </summary>
        public bool Contains(TagID tagID)
        {
            return IndexOf(tagID) != -1;
        }

        /// <summary>
        /// The index of the outermost open element with this ID, -1 when none is open
        /// </summary>
        public int IndexOf(TagID tagID)
        {
            return _lstElements.FindIndex(e => e.NameID == tagID);
        }

        /// <summary>
        /// True when an element with this name is open
        /// </summary>
        public bool Contains(string strName)
        {
            return _lstElements.Exists(e => e.Name == strName);
        }

        internal void Push(HTMLElementOpen elementOpen)
        {
            _lstElements.Add(elementOpen);
        }

        internal void Pop()
        {
            _lstElements.RemoveAt(_lstElements.Count - 1);
        }

        internal void Clear()
        {
            _lstElements.Clear();
        }

        #endregion
    }
}
