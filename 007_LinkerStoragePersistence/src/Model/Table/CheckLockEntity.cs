using WelmeLio.Core.Data.Model.Attributes;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Linker.Storage.Persistence.Model.Table
{
    /// <summary>
    /// CheckLock entity
    /// </summary>
    [Table("CheckLock")]
    public class CheckLockEntity
    {
        /// <summary>
        /// See CheckLockConstant
        /// </summary>
        [Required]
        [MaxLength(1)]
        [Index("Lookup")]
        public string LockEntity { get; set; }

        /// <summary>
        /// See CheckLockConstant
        /// </summary>
        [Index("Lookup")]
        public long LockID { get; set; }
    }
}
