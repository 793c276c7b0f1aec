using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// A folder of the tree; ParentID is KnownFolder.Home for top folders
    /// </summary>
    [Table("Folder")]
    public class FolderEntity : ITrackDeleteItem, ITrackItem, ISyncItem
    {
        [Key]
        public Guid ID { get; set; }

        /// <summary>
        /// See Folder.ID
        /// </summary>
        [Index("Lookup")]
        public Guid ParentID { get; set; }

        [Required]
        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// Levels below the root
        /// </summary>
        public int Depth { get; set; }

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
