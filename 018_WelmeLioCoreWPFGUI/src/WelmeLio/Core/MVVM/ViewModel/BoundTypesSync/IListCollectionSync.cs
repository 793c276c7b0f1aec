using System;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypesSync
{
  /// <summary>
  /// A bound list kept in step with keyed models read from storage.
  /// </summary>
  public interface IListCollectionSync<TKey, T> where T : IIdenifiable<TKey>
  {
    /// <summary>
    /// Replaces the contents with the models.
    /// </summary>
    void Load(IEnumerable<T> enumModels);

    /// <summary>
    /// Updates the models already held (actUpdate(source, held)) and adds the others.
    /// </summary>
    void Update(IEnumerable<T> enumModels, Action<T, T> actUpdate);

    /// <summary>
    /// Removes the model with the key.
    /// </summary>
    bool Remove(TKey key);

    /// <summary>
    /// Removes the models with the keys.
    /// </summary>
    void Remove(IEnumerable<TKey> enumKeys);

    /// <summary>
    /// Removes every model whose key is not listed; nothing when the list is null.
    /// </summary>
    void RemoveNot(IEnumerable<TKey> enumKeys);

    /// <summary>
    /// The model with the key, or the default.
    /// </summary>
    T Find(TKey key);

    /// <summary>
    /// Removes every model.
    /// </summary>
    void Clear();
  }
}
