/*
 * Wraps a named list storage and keeps the items it returns in two dictionaries, one by key and
 * one by the name asked for, so repeated GetItem or FindItem calls skip the storage. FetchAll and
 * EnterLargeUpdate pass straight through without caching. Each write empties both dictionaries
 * before calling the storage, so reads after it fetch fresh items.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace WelmeLio.Core.Data.Model.StoreCache
{
    /// <summary>
    /// A named list storage that remembers items it has read, by key and by the name asked for;
    /// every write goes through to the storage and empties the cache
    /// </summary>
    public class ListStorageNamedCache<TKey, T> : IListStorageNamed<TKey, T>
        where T : class, IListItem<TKey>
    {
        #region Fields

        private readonly IListStorageNamed<TKey, T> _listStorage;
        private readonly Dictionary<TKey, T> _dictItems = new Dictionary<TKey, T>();
        /// <summary>
        /// Ordinal comparison, so names that differ only in case are separate entries, each filled
        /// by its own storage call.
        /// </summary>
        private readonly Dictionary<string, T> _dictNamed = new Dictionary<string, T>(StringComparer.Ordinal);

        #endregion

        #region Constructors

        /// <summary>
        /// Caches the given storage
        /// </summary>
        public ListStorageNamedCache(IListStorageNamed<TKey, T> listStorage)
        {
            _listStorage = listStorage;
        }

        #endregion

        #region IListStorageNamed

        public IDisposable EnterLargeUpdate()
        {
            return _listStorage.EnterLargeUpdate();
        }

        public IEnumerable<T> FetchAll()
        {
            return _listStorage.FetchAll();
        }

        public T GetItem(TKey id)
        {
            if (!_dictItems.TryGetValue(id, out T item))
            {
                item = _listStorage.GetItem(id);
                // A null result is not stored, so a missing key asks the storage again on every
                // call.
                if (item != null)
                {
                    _dictItems[id] = item;
                }
            }
            return item;
        }

        public T FindItem(string strName)
        {
            if (strName == null || !_dictNamed.TryGetValue(strName, out T item))
            {
                item = _listStorage.FindItem(strName);
                if (item != null)
                {
                    _dictNamed[strName] = item;
                    // Also stored by key, so a later GetItem for this item's ID is served from the
                    // cache.
                    _dictItems[item.ID] = item;
                }
            }
            return item;
        }

        public T AddItem(T item)
        {
            // The cache is emptied before the storage call, so it stays empty even if the write
            // throws.
            Clear();
            return _listStorage.AddItem(item);
        }

        public T UpdateItem(T item)
        {
            Clear();
            return _listStorage.UpdateItem(item);
        }

        public void DeleteItem(T item)
        {
            Clear();
            _listStorage.DeleteItem(item);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forgets everything read
        /// </summary>
        public void Clear()
        {
            _dictItems.Clear();
            _dictNamed.Clear();
        }

        #endregion
    }
}
