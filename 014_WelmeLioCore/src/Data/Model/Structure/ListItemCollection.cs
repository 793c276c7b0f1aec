using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// Items in the order added, one per key, found by key
    /// </summary>
    public class ListItemCollection<TKey, T> : IEnumerable<T>
        where T : class, IListItem<TKey>
    {
        #region Fields

        private readonly List<T> _lstItems = new List<T>();
        private readonly Dictionary<TKey, T> _dictItems = new Dictionary<TKey, T>();

        #endregion

        #region Properties

        /// <summary>
        /// The item with this key, or null
        /// </summary>
        public T this[TKey key] => _dictItems.TryGetValue(key, out T item) ? item : null;

        /// <summary>
        /// Number of items
        /// </summary>
        public int Count => _lstItems.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Adds the item; an item with the same key is replaced in place
        /// </summary>
        public void Add(T item)
        {
            if (_dictItems.TryGetValue(item.ID, out T itemOld))
            {
                _lstItems[_lstItems.IndexOf(itemOld)] = item;
            }
            else
            {
                _lstItems.Add(item);
            }
            _dictItems[item.ID] = item;
        }

        /// <summary>
        /// Empties the collection and adds the items
        /// </summary>
        public void Load(IEnumerable<T> enumItems)
        {
            Clear();
            foreach (T item in enumItems)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Removes the item with the item's key; true when there was one
        /// </summary>
        public bool Remove(T item)
        {
            if (!_dictItems.TryGetValue(item.ID, out T itemOld))
            {
                return false;
            }
            _dictItems.Remove(item.ID);
            _lstItems.Remove(itemOld);
            return true;
        }

        /// <summary>
        /// Removes every item
        /// </summary>
        public void Clear()
        {
            foreach (T item in _lstItems.ToArray())
            {
                Remove(item);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
