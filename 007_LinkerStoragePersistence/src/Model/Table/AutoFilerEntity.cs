using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// An auto-filer (a named rule set) and its data; deleted softly
    /// </summary>
    [Table("AutoFiler")]
    public class AutoFilerEntity : ITrackDeleteItem, ITrackItem
    {
        [Key]
        public Guid ID { get; set; }

        [Required]
        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// The rules as stored text
        /// </summary>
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
        /// See ITrackDeleteItem
        /// </summary>
        public DateTime? DateDeleted { get; set; }
    }
}
