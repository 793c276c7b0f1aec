using System.Windows;

namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  /// <summary>
  /// A view model whose selection can be dragged away.
  /// </summary>
  public interface IDragable
  {
    /// <summary>
    /// The data to drag, or null when there is nothing to drag.
    /// </summary>
    IDataObject GetDragData();

    /// <summary>
    /// The dragged data was moved elsewhere: it leaves this view model.
    /// </summary>
    void RemoveDraggedData(IDataObject dataObject);
  }
}
