namespace WelmeLio.Core.MVVM.Interface
{
  /// <summary>
  /// A bound item that can be edited in place.
  /// </summary>
  public interface IEditableItem
  {
    /// <summary>
    /// Whether the item is being edited.
    /// </summary>
    bool IsEditing { get; set; }

    /// <summary>
    /// Whether the last edit was cancelled.
    /// </summary>
    bool EditCancelled { get; }
  }
}
