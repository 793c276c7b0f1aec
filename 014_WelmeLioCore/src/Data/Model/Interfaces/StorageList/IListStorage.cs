using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    /// <summary>
    /// A storage of keyed items kept as a flat list
    /// </summary>
    public interface IListStorage<TKey, T>
    {
        /// <summary>
        /// Holds the store open for a batch of calls until disposed
        /// </summary>
        IDisposable EnterLargeUpdate();

        /// <summary>
        /// Every live item
        /// </summary>
        IEnumerable<T> FetchAll();

        /// <summary>
        /// The item with this key, or null
        /// </summary>
        T GetItem(TKey id);

        /// <summary>
        /// Stores a new item and returns it as stored
        /// </summary>
        T AddItem(T item);

        /// <summary>
        /// Stores the item's changes and returns it as stored
        /// </summary>
        T UpdateItem(T item);

        /// <summary>
        /// Removes the item
        /// </summary>
        void DeleteItem(T item);
    }
}
