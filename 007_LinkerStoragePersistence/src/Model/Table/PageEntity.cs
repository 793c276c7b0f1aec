using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Page entity
    /// </summary>
    [Table("Page")]
    public class PageEntity : ITrackDeleteItem, ITrackItem, ISyncItem
    {
        /// <summary>
        /// See Page.ID
        /// </summary>
        [Key]
        public long ID { get; set; }

        /// <summary>
        /// See Page.SiteID
        /// </summary>
        [Key]
        public long SiteID { get; set; }

        /// <summary>
        /// See Page.Path
        /// </summary>
        [Required]
        [MaxLength(512)]
        public string Path { get; set; }

        /// <summary>
        /// See Page.Name
        /// </summary>
        [MaxLength(100)]
        public string Name { get; set; }

        /// <summary>
        /// See Page.Description
        /// </summary>
        [MaxLength(1024)]
        public string Description { get; set; }

        /// <summary>
        /// See Page.Rating
        /// </summary>
        public int? Rating { get; set; }

        /// <summary>
        /// See Page.Expires
        /// </summary>
        public DateTime? DateExpires { get; set; }

        /// <summary>
        /// See Page.LastClick
        /// </summary>
        public DateTime? DateLastClick { get; set; }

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
        public System.Int32 ClientVersion { get; set; }
    }
}
