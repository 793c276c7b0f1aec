using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// A read-only view of a set of items, either over the source itself or over a copy taken
    /// when it was made.
    /// </summary>
    public class ReadOnlySet<T> : IEnumerable<T>
    {
        private readonly IEnumerable<T> _enumItems;

        /// <summary>
        /// Wraps the source, or with bCopy holds a copy of it (each item once, in source order),
        /// so later changes to the source do not show.
        /// </summary>
        public ReadOnlySet(IEnumerable<T> enumSource, bool bCopy)
        {
            if (bCopy)
            {
                List<T> lstCopy = new List<T>();
                HashSet<T> setSeen = new HashSet<T>();
                foreach (T item in enumSource)
                {
                    if (setSeen.Add(item))
                        lstCopy.Add(item);
                }
                _enumItems = lstCopy;
            }
            else
            {
                _enumItems = enumSource;
            }
        }

        /// <summary>
        /// Items held.
        /// </summary>
        public int Count
        {
            get
            {
                if (_enumItems is ICollection<T> collection)
                    return collection.Count;
                int intCount = 0;
                foreach (T item in _enumItems)
                    intCount++;
                return intCount;
            }
        }

        /// <summary>
        /// Enumerates the items.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _enumItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
