using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// OnlineIcon entity
    /// </summary>
    [Table("OnlineIcon")]
    public class OnlineIconEntity : ITrackItem, ISyncItem
    {
        /// <summary>
        /// See OnlinePage.Path
        /// </summary>
        [Key]
        [MaxLength(255)]
        public string IconPath { get; set; }
        
        /// <summary>
        /// See OnlineIcon.Image
        /// </summary>
        public byte[] Image { get; set; }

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
