using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// A setting of the document, keyed by type and name. Deleting removes the row (DateDeleted
    /// stays NULL), so a setting set again after a delete is live
    /// </summary>
    [Table("Setting")]
    public class SettingEntity : ITrackItem
    {
        /// <summary>
        /// See SettingType
        /// </summary>
        [Key]
        [MaxLength(50)]
        public string Type { get; set; }

        [Key]
        [MaxLength(255)]
        public string Name { get; set; }

        [DataType(DataType.Text)]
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
        /// Not set by this storage; queries read live rows as DateDeleted IS NULL
        /// </summary>
        public DateTime? DateDeleted { get; set; }
    }
}
