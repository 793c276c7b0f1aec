using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// Folder info to build
    /// </summary>
    [Table("FolderPage")]
    public class FolderPageEntity : ITrackDeleteItem, ITrackItem, ISyncItem
    {
        /// <summary>
        /// See Folder.SiteID
        /// </summary>
        [Key]
        public Guid FolderID { get; set; }

        /// <summary>
        /// See OnlinePage.ID
        /// </summary>
        [Key]
        [Index("Lookup")]
        public long PageID { get; set; }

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
