/*
 * Selectable list of bucket shares keyed by string and sorted through BucketShareComparer. Find
 * and IndexOf take a predicate on the share and pass it to the base lookups.
 */
using Linker.WPFGUI.Model.Comparer;
using Linker.WPFGUI.Model.Online;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;

namespace Linker.WPFGUI.Model.Collection {
  public class SelectBucketSharesCollection : BoundItemCollectionSelectSync<string, BucketShare, ItemSelectSync<string, BucketShare>> {
    public SelectBucketSharesCollection()
      : base(tag => new ItemCheckSync<string, BucketShare>(tag)) {
      SortComparer = new BucketShareComparer();
    }


    /// <summary>
    /// Hides the base Find with a version typed on BucketShare.
    /// </summary>
    public new Online.BucketShare Find(System.Func<Online.BucketShare, bool> func) {
      return base.Find((o) => func(o));
    }

    public int IndexOf(System.Func<Online.BucketShare, bool> func) {
      return base.IndexOf((o) => func(o));
    }
  }
}
