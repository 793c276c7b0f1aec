using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// OnlineContent entity
    /// </summary>
    [Table("OnlineContent")]
    public class OnlineContentEntity : ITrackItem, ISyncItem
    {
        /// <summary>
        /// See OnlinePage.ID
        /// </summary>
        [Key]
        public long PageID { get; set; }

        /// <summary>
        /// See OnlineContent.ContentHTML
        /// </summary>
        [DataType(DataType.Html)]
        public string ContentHTML { get; set; }

        /// <summary>
        /// See OnlineContent.ContentText
        /// </summary>
        [DataType(DataType.Text)]
        public string ContentText { get; set; }
        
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
