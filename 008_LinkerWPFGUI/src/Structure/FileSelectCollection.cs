using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace Linker.WPFGUI.Structure
{
  /// <summary>
  /// Tickable list of file paths, in the order they were added.
  /// </summary>
  public class FileSelectCollection : BoundItemCollectionCheck<string, ItemCheck<string>>
  {
    public FileSelectCollection()
      : base(strPath => new ItemCheck<string>(strPath))
    {
    }
  }
}
