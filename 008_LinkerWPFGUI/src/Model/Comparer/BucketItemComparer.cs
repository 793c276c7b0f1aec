/*
 * Orders bucket items by Name with a culture-aware, case-insensitive comparison, so "Main" and
 * "main" compare equal.
 */
using Linker.WPFGUI.Model.Online;
using System;
using System.Collections.Generic;

namespace Linker.WPFGUI.Model.Comparer {
  public class BucketItemComparer : IComparer<BucketItem> {


    #region IComparer<BucketItem> Members

    public int Compare(BucketItem x, BucketItem y) {
      return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
    }

    #endregion


  }
}
