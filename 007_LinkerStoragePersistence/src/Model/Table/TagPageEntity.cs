/*
 * Table row for TagPage that links one tag to one page, using a composite key of TagID and PageID.
 * PageID is also marked for an index named Lookup. The row carries creation, modification and
 * deletion times plus server and client version counters, and a null DateDeleted marks a live
 * link.
 */
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    [Table("TagPage")]
    public class TagPageEntity : ITrackDeleteItem, ITrackItem, ISyncItem
    {
        [Key]
        public Guid TagID { get; set; }

        [Key]
        [Index("Lookup")]
        public long PageID { get; set; }

        public DateTime DateCreated { get; set; }
        public DateTime? DateModified { get; set; }
        public DateTime? DateDeleted { get; set; }

        public ulong? ServerVersion { get; set; }
        public int ClientVersion { get; set; }
    }
}
