using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.WPFGUI.Model.Comparer {
  /// <summary>
  /// Orders tags by name using the current culture, ignoring case.
  /// </summary>
  public class TagComparer : IComparer<Tag> {


    #region IComparer<Tag> Members

    public int Compare(Tag x, Tag y) {
      return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    #endregion


  }
}
