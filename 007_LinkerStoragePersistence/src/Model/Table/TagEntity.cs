using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// A tag
    /// </summary>
    [Table("Tag")]
    public class TagEntity : ITrackDeleteItem, ITrackItem, ISyncItem
    {
        [Key]
        public Guid ID { get; set; }

        [Required]
        [MaxLength(255)]
        [Index("Lookup")]
        public string Name { get; set; }

        /// <summary>
        /// ARGB colour the tag is shown in
        /// </summary>
        public int DisplayColor { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime? DateModified { get; set; }

        /// <summary>
        /// See ITrackDeleteItem
        /// </summary>
        public DateTime? DateDeleted { get; set; }

        /// <summary>
        /// See ISyncItem
        /// </summary>
        public ulong? ServerVersion { get; set; }

        /// <summary>
        /// See ISyncItem
        /// </summary>
        public int ClientVersion { get; set; }
    }
}
