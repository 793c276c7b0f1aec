/*
 * Selectable list of folder tree leaves, each wrapped in an ItemCheck; unlike the synced
 * collections it sets no sort comparer.
 */
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using System;

namespace Linker.WPFGUI.Model.Collection {
  public class SelectFoldersCollection :
    BoundItemCollectionSelect<TreeLeaf<Guid, Folder>, ItemCheck<TreeLeaf<Guid, Folder>>> {
    public SelectFoldersCollection()
      : base(folder => new ItemCheck<TreeLeaf<Guid, Folder>>(folder)) {
    }
  }
}
