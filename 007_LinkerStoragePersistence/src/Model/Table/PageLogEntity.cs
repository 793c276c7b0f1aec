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
    /// PageLog entity
    /// </summary>
    [Table("PageLog")]
    public class PageLogEntity : ITrackItem, ISyncItem
    {
        /// <summary>
        /// See PageLog.PageID
        /// </summary>
        [Index("Lookup")]
        public long PageID { get; set; }

        /// <summary>
        /// See PageLog.EntryType, must be a PageLog.key type value, not some other type
        /// </summary>
        [DefaultValue(LogType.Comment)]
        public LogType EntryType { get; set; }

        /// <summary>
        /// See PageLog.Entry, content per the type
        /// </summary>
        [DataType(DataType.Text)]
        public string Entry { get; set; }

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
