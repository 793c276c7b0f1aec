using Linker.Engine.Document;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace Linker.WPFGUI.Structure
{
  /// <summary>
  /// Selectable list of open documents, in the order they were added.
  /// </summary>
  public class LinkerDocumentCollection : BoundItemCollectionSelect<LinkerDocument, ItemSelect<LinkerDocument>>
  {
    public LinkerDocumentCollection()
      : base(linkerDocument => new ItemSelect<LinkerDocument>(linkerDocument))
    {
    }
  }
}
