using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// OnlineSite entity
    /// </summary>
    [Table("SiteOnline")]
    public class SiteOnlineEntity : ITrackItem
    {
        /// <summary>
        /// See OnlineSite.SiteID
        /// </summary>
        [Key]
        public long SiteID { get; set; }

        /// <summary>
        /// See OnlineSite.OnlineStatus
        /// </summary>
        [DefaultValue(OnlineState.Unchecked)]
        public OnlineState OnlineStatus { get; set; }

        /// <summary>
        /// See OnlineSite.URL
        /// </summary>
        [MaxLength(255)]
        public string URL { get; set; }

        /// <summary>
        /// See OnlineSite.Name
        /// </summary>
        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// See OnlineSite.IconStatus
        /// </summary>
        [DefaultValue(IconOnlineState.Unchecked)]
        public IconOnlineState IconStatus { get; set; }

        /// <summary>
        /// See OnlineSite.IconPath
        /// </summary>
        [Index("LookupIcon")]
        [MaxLength(255)]
        public string IconPath { get; set; }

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
