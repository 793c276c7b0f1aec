using System.Windows;

namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  /// <summary>
  /// A view model that takes dropped data.
  /// </summary>
  public interface IDropable
  {
    /// <summary>
    /// Whether a drop may move the data (rather than only copy it).
    /// </summary>
    bool DropSupportsMove();

    /// <summary>
    /// Takes the data dropped onto the element (null: onto the view itself).
    /// </summary>
    void DropData(IDataObject dataObject, IDropableElement element);

    /// <summary>
    /// Whether the data may be dropped onto the element (null: onto the view itself).
    /// </summary>
    bool CanDropData(IDataObject dataObject, IDropableElement element);
  }
}
