using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Site entity
    /// </summary>
    [Table("Site")]
    public class SiteEntity : ITrackItem, ISyncItem
    {
        /// <summary>
        /// See Page.ID
        /// </summary>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// See Site.Path
        /// </summary>
        [Required]
        [MaxLength(255)]
        public string Path { get; set; }

        /// <summary>
        /// See Site.Description
        /// </summary>
        [MaxLength(1024)]
        public string Description { get; set; }

        /// <summary>
        /// Page rating, defaults to folder rating
        /// </summary>
        public int? Rating { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime? DateModified { get; set; }

        /// <summary>
        /// See ISyncItem
        /// </summary>
        public ulong? ServerVersion { get; set; }

        /// <summary>
        /// See ISyncItem
        /// </summary>
        public System.Int32 ClientVersion { get; set; }
    }
}
