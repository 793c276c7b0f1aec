using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    /// <summary>
    /// A storage of keyed items kept as a tree
    /// </summary>
    public interface ITreeStorage<TKey, T>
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
        T GetItem(TKey itemID);

        /// <summary>
        /// The parent of the item with this key, or null
        /// </summary>
        T GetParent(TKey itemID);

        /// <summary>
        /// The child of the parent with this name, or null
        /// </summary>
        T GetChild(TKey parentID, string strChildName);

        /// <summary>
        /// The children of the parent
        /// </summary>
        IEnumerable<T> FetchChildren(TKey parentID);

        /// <summary>
        /// The items from the root down to the item with this key
        /// </summary>
        IEnumerable<T> FetchPath(TKey itemID);

        /// <summary>
        /// Stores a new item below the parent and returns it as stored
        /// </summary>
        T AddItem(TKey parentID, T item);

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
