using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// OnlinePage entity
    /// </summary>
    [Table("PageOnline")]
    public class PageOnlineEntity : ITrackItem
    {
        /// <summary>
        /// See Page.ID
        /// </summary>
        [Key]
        public long PageID { get; set; }

        /// <summary>
        /// See Page.SiteID
        /// </summary>
        [Key]
        public long SiteID { get; set; }

        /// <summary>
        /// See OnlinePage.IsDead
        /// </summary>
        [DefaultValue(OnlineState.Unchecked)]
        public OnlineState OnlineStatus { get; set; }

        /// <summary>
        /// See OnlinePage.Path
        /// </summary>
        [MaxLength(512)]
        public string Path { get; set; }

        /// <summary>
        /// See OnlinePage.Name
        /// </summary>
        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// See OnlinePage.Description
        /// </summary>
        [MaxLength(1024)]
        public string Description { get; set; }

        /// <summary>
        /// See OnlinePage.MIMEType
        /// </summary>
        [MaxLength(128)]
        public string MIMEType { get; set; }

        /// <summary>
        /// See OnlinePage.LoadTime
        /// </summary>
        public long? LoadTime { get; set; }

        /// <summary>
        /// See OnlinePage.DateModified
        /// </summary>
        public DateTime? DateLastCheck { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// See ITrackItem
        /// </summary>
        public DateTime? DateModified { get; set; }
    }
}
