/*
 * Folder tree rooted at the home folder from Folder.CreateHome, comparing names by current
 * culture. New items become child folders of the parent leaf's folder, and Guid.Empty counts as no
 * identity.
 */
using Linker.Storage.Contract.Model;
using WelmeLio.Core.MVVM.ViewModelTreeSync;
using System;

namespace Linker.WPFGUI.Model.Collection {
  public class SelectFolderTree : BoundTreeRootSync<Guid, Folder> {
    public SelectFolderTree()
      : base(Folder.CreateHome(), StringComparison.CurrentCulture) {
    }


    public override Folder CreateItem(BoundTreeLeafSync<Guid, Folder> treeLeafParent, string strName) {
      return Folder.Create(treeLeafParent.Model.ID, strName);
    }

    public override bool IsEmptyIdentity(Guid identity) {
      return identity == Guid.Empty;
    }
  }
}
