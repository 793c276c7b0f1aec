using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    /// <summary>
    /// A list of keyed models kept in step with storage: loaded whole, then updated, trimmed by
    /// the keys deleted and by the keys still held
    /// </summary>
    public interface IListCollectionSync<TKey, T>
    {
        /// <summary>
        /// Replaces the content with the models
        /// </summary>
        void Load(IEnumerable<T> enumModels);

        /// <summary>
        /// Adds the models not held; the held ones are updated from them through actUpdate(source, held)
        /// </summary>
        bool Update(IEnumerable<T> enumModels, Action<T, T> actUpdate);

        /// <summary>
        /// Removes the model with the key
        /// </summary>
        bool Remove(TKey key);

        /// <summary>
        /// Removes the models with the keys; gives how many went
        /// </summary>
        int Remove(IEnumerable<TKey> enumKeys);

        /// <summary>
        /// Removes the models whose keys are not among the keys; gives how many went
        /// </summary>
        int RemoveNot(IEnumerable<TKey> enumKeys);

        /// <summary>
        /// Removes every model
        /// </summary>
        bool Clear();
    }
}
