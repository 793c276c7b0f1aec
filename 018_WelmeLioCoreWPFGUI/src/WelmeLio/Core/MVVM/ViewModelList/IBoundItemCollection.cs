using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelList
{
  /// <summary>
  /// A bound list seen through its models, whatever its items are.
  /// </summary>
  public interface IBoundItemCollection<T>
  {
    /// <summary>
    /// Replaces the contents with the models.
    /// </summary>
    void Load(IEnumerable<T> enumModels);

    /// <summary>
    /// Adds the model at the position (its sort position when the list is sorted).
    /// </summary>
    void InsertModel(int intIndex, T tModel);

    /// <summary>
    /// Removes the model; false when it is not held.
    /// </summary>
    bool Remove(T tModel);

    /// <summary>
    /// Moves the model at one position to another (nothing when the list is sorted).
    /// </summary>
    void MoveModel(int intFrom, int intTo);

    /// <summary>
    /// Removes every model.
    /// </summary>
    void Clear();
  }
}
