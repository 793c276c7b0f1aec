/*
 * Wraps a tree storage and keeps items by key and child lists by parent key, so repeated lookups
 * and child listings skip the storage. Children fetched for a parent also go into the item
 * dictionary, which lets GetItem and GetParent reuse them. FetchAll, FetchPath and
 * EnterLargeUpdate pass straight through. Each write empties both dictionaries first, so reads
 * after it go back to the storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>
    /// A tree storage that remembers items and children it has read; every write goes through to
    /// the storage and empties the cache
    /// </summary>
    public class TreeStorageCache<TKey, T> : ITreeStorage<TKey, T>
        where T : class, ITreeItem<TKey>
    {
        #region Fields

        private readonly ITreeStorage<TKey, T> _treeStorage;
        private readonly Dictionary<TKey, T> _dictItems = new Dictionary<TKey, T>();
        /// <summary>
        /// Each list is the full child list of one parent as the storage returned it, copied with
        /// ToList.
        /// </summary>
        private readonly Dictionary<TKey, List<T>> _dictChildren = new Dictionary<TKey, List<T>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Caches the given storage
        /// </summary>
        public TreeStorageCache(ITreeStorage<TKey, T> treeStorage)
        {
            _treeStorage = treeStorage;
        }

        #endregion

        #region ITreeStorage

        public IDisposable EnterLargeUpdate()
        {
            return _treeStorage.EnterLargeUpdate();
        }

        public IEnumerable<T> FetchAll()
        {
            return _treeStorage.FetchAll();
        }

        public T GetItem(TKey itemID)
        {
            if (!_dictItems.TryGetValue(itemID, out T item))
            {
                item = _treeStorage.GetItem(itemID);
                if (item != null)
                {
                    _dictItems[itemID] = item;
                }
            }
            return item;
        }

        public T GetParent(TKey itemID)
        {
            T item = GetItem(itemID);
            // Makes two keyed lookups, and each is served from the cache when present. A null item
            // gives null without asking for a parent.
            return (item == null) ? null : GetItem(item.ParentID);
        }

        public T GetChild(TKey parentID, string strChildName)
        {
            // Searches the cached children by ordinal name first, loading them on the first call
            // for this parent. When none matches, the storage is asked directly and its answer is
            // not cached.
            return FetchChildren(parentID).FirstOrDefault(o => string.Equals(o.Name, strChildName, StringComparison.Ordinal))
                   ?? _treeStorage.GetChild(parentID, strChildName);
        }

        public IEnumerable<T> FetchChildren(TKey parentID)
        {
            if (!_dictChildren.TryGetValue(parentID, out List<T> lstChildren))
            {
                lstChildren = _treeStorage.FetchChildren(parentID).ToList();
                // Later calls for this parent return this same list instance until Clear, and each
                // child is also cached by its key.
                _dictChildren[parentID] = lstChildren;
                foreach (T child in lstChildren)
                {
                    _dictItems[child.ID] = child;
                }
            }
            return lstChildren;
        }

        public IEnumerable<T> FetchPath(TKey itemID)
        {
            return _treeStorage.FetchPath(itemID);
        }

        public T AddItem(TKey parentID, T item)
        {
            Clear();
            return _treeStorage.AddItem(parentID, item);
        }

        public T UpdateItem(T item)
        {
            Clear();
            return _treeStorage.UpdateItem(item);
        }

        public void DeleteItem(T item)
        {
            Clear();
            _treeStorage.DeleteItem(item);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forgets everything read
        /// </summary>
        public void Clear()
        {
            _dictItems.Clear();
            _dictChildren.Clear();
        }

        #endregion
    }
}
