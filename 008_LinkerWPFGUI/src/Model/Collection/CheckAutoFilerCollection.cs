/*
 * Checkable list of AutoFilerEntry items keyed by string, each wrapped in an ItemCheckSync and
 * sorted through AutoFilerComparer. Find and IndexOf take a plain predicate on the entry and hand
 * it on to the base lookups.
 */
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Comparer;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;

namespace Linker.WPFGUI.Model.Collection {
  public class CheckAutoFilerCollection : BoundItemCollectionCheckSync<string, AutoFilerEntry, ItemCheckSync<string, AutoFilerEntry>> {
    public CheckAutoFilerCollection()
      : base(tag => new ItemCheckSync<string, AutoFilerEntry>(tag)) {
      SortComparer = new AutoFilerComparer();
    }


    /// <summary>
    /// Hides the base Find with a version typed on AutoFilerEntry.
    /// </summary>
    public new AutoFilerEntry Find(System.Func<AutoFilerEntry, bool> func) {
      return base.Find((o) => func(o));
    }

    public int IndexOf(System.Func<AutoFilerEntry, bool> func) {
      return base.IndexOf((o) => func(o));
    }
  }
}
