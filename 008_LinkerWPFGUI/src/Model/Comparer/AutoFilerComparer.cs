/*
 * Orders AutoFilerEntry items by Name with a culture-aware, case-insensitive comparison, so "news"
 * and "News" compare equal.
 */
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.WPFGUI.Model.Comparer {
  public class AutoFilerComparer : IComparer<AutoFilerEntry> {


    #region IComparer<AutoFilerEntry> Members

    public int Compare(AutoFilerEntry x, AutoFilerEntry y) {
      return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    #endregion


  }
}
