// Stand-in for the Outlook host program (Microsoft.Office.Interop.Outlook), which reaches the
// program over COM and is not served here. A plain in-memory model with only the interfaces and
// members the WelmeLio.Windows Outlook wrapper calls; a caller fills its folders and items.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Items held in memory, in the order they were added.
    /// </summary>
    internal class ItemList : Items
    {
        private readonly List<object> _lstItems = new List<object>();

        /// <summary>
        /// Number of items.
        /// </summary>
        public int Count => _lstItems.Count;

        /// <summary>
        /// Makes a new item of the given kind (an OlItemType) in the folder and returns it.
        /// </summary>
        public object Add(object Type)
        {
            object item;
            switch ((OlItemType)Type)
            {
                case OlItemType.olMailItem:
                    item = new Mail();
                    break;
                default:
                    item = new OtherItem();
                    break;
            }
            _lstItems.Add(item);
            return item;
        }

        public IEnumerator GetEnumerator() => _lstItems.GetEnumerator();
    }
}
