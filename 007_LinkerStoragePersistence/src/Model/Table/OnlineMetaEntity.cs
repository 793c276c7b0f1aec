using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// OnlineMeta entity
    /// </summary>
    [Table("OnlineMeta")]
    public class OnlineMetaEntity : ITrackItem, ISyncItem
    {
        /// <summary>
        /// See OnlinePage.ID
        /// </summary>
        [Key]
        public long PageID { get; set; }

        /// <summary>
        /// Name of meta tag
        /// </summary>
        [Key]
        [MaxLength(20)]
        public string MetaID { get; set; }

        /// <summary>
        /// See OnlineMeta.Type
        /// </summary>
        public MetaType Type { get; set; }

        /// <summary>
        /// See OnlineMeta.Value
        /// </summary>
        public string Value { get; set; }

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
