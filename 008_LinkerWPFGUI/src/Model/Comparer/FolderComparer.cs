/*
 * Orders folder tree leaves by LeafPath with a culture-aware comparison that, unlike the name
 * comparers, counts case, so "Work" and "work" differ.
 */
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Structure;
using System;
using System.Collections.Generic;

namespace Linker.WPFGUI.Model.Comparer {
  public class FolderComparer : IComparer<TreeLeaf<Guid, Folder>> {


    #region IComparer<TreeLeaf<Guid, Folder>> Members

    public int Compare(TreeLeaf<Guid, Folder> x, TreeLeaf<Guid, Folder> y) {
      return String.Compare(x.LeafPath, y.LeafPath, StringComparison.CurrentCulture);
    }

    #endregion


  }
}
