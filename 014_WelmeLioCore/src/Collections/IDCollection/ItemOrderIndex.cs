using System.Collections.Generic;

namespace WelmeLio.Core.Collections.IDCollection
{
    /// <summary>
    /// The position of each item in a given order, looked up by the item's equality; the first
    /// position counts when an item repeats.
    /// </summary>
    public class ItemOrderIndex<T>
    {
        private readonly Dictionary<T, int> _dictPositions = new Dictionary<T, int>();

        /// <summary>
        /// Indexes the items in the order given.
        /// </summary>
        public ItemOrderIndex(IEnumerable<T> enumOrder)
        {
            int intPosition = 0;
            foreach (T item in enumOrder)
            {
                if (item != null && !_dictPositions.ContainsKey(item))
                    _dictPositions.Add(item, intPosition);
                intPosition++;
            }
        }

        /// <summary>
        /// The item's position, or int.MaxValue for an item not in the order.
        /// </summary>
        internal int PositionOf(T item)
        {
            int intPosition;
            if (item != null && _dictPositions.TryGetValue(item, out intPosition))
                return intPosition;
            return int.MaxValue;
        }
    }
}
