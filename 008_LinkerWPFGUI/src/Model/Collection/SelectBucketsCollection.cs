/*
 * Editable list of bucket items keyed by Guid and sorted through BucketItemComparer. Find and
 * IndexOf take a predicate on the bucket item and pass it to the base lookups.
 */
using Linker.WPFGUI.Model.Comparer;
using Linker.WPFGUI.Model.Online;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using System;

namespace Linker.WPFGUI.Model.Collection {
  public class SelectBucketsCollection : BoundItemCollectionEditSync<Guid, BucketItem, ItemEditSync<Guid, BucketItem>> {
    public SelectBucketsCollection()
      : base(tag => new ItemCheckSync<Guid, BucketItem>(tag)) {
      SortComparer = new BucketItemComparer();
    }


    public new BucketItem Find(System.Func<BucketItem, bool> func) {
      return base.Find((o) => func(o));
    }

    public int IndexOf(System.Func<BucketItem, bool> func) {
      return base.IndexOf((o) => func(o));
    }
  }
}
