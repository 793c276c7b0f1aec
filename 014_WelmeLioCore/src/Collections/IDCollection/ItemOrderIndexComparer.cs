using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
    /// <summary>
    /// Sorts items by their position in an ItemOrderIndex; items outside the order go last.
    /// </summary>
    public class ItemOrderIndexComparer<T> : IComparer<T>
    {
        private readonly ItemOrderIndex<T> _orderIndex;

        /// <summary>
        /// Compares by the positions in the given index.
        /// </summary>
        public ItemOrderIndexComparer(ItemOrderIndex<T> orderIndex)
        {
            _orderIndex = orderIndex;
        }

        /// <summary>
        /// Negative when x comes before y in the order.
        /// </summary>
        public int Compare(T x, T y)
        {
            return _orderIndex.PositionOf(x).CompareTo(_orderIndex.PositionOf(y));
        }
    }
}
