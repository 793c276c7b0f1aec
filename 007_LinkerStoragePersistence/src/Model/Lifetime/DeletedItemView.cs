/*
 * Generic row holding an item's key, of a caller-chosen type, and its created, modified and
 * deleted timestamps, typed against the lifetime tracking interfaces.
 */
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;

namespace Linker.Storage.Persistence.Model.Lifetime
{
    public class DeletedItemView<TKey> : ITrackDeleteItem, ITrackItem
    {
        public TKey ID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public DateTime? DateDeleted { get; set; }
    }
}
