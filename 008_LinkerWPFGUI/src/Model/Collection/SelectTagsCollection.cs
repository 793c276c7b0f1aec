/*
 * Editable list of tags keyed by Guid, sorted through TagComparer and exposed as an
 * ITagCollection. Find and IndexOf pass a predicate on the tag to the base lookups.
 */
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Comparer;
using Linker.WPFGUI.Model.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using WelmeLio.Core.MVVM.ViewModelListSync.Embellisher;
using System;

namespace Linker.WPFGUI.Model.Collection {
  public class SelectTagsCollection : BoundItemCollectionEditSync<Guid, Tag, ItemEditSync<Guid, Tag>>, ITagCollection {
    public SelectTagsCollection()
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
