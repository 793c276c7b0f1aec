/*
 * Checkable list of tags keyed by Guid, each wrapped in an ItemCheckSync and sorted through
 * TagComparer, also exposed as an ITagCollection. Find and IndexOf pass a predicate on the tag to
 * the base lookups.
 */
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Comparer;
using Linker.WPFGUI.Model.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using System;

namespace Linker.WPFGUI.Model.Collection {
  public class CheckTagsCollection : BoundItemCollectionCheckSync<Guid, Tag, ItemCheckSync<Guid, Tag>>, ITagCollection {
    public CheckTagsCollection()
      : base(tag => new ItemCheckSync<Guid, Tag>(tag)) {
      SortComparer = new TagComparer();
    }


    public new Tag Find(System.Func<Tag, bool> func) {
      return base.Find((o) => func(o));
    }

    public int IndexOf(System.Func<Tag, bool> func) {
      return base.IndexOf((o) => func(o));
    }
  }
}
