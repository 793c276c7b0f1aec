namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  /// <summary>
  /// A bound element that data can be dropped onto.
  /// </summary>
  public interface IDropableElement
  {
  }
}
