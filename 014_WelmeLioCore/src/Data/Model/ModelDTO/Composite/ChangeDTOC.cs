using System;

namespace WelmeLio.Core.Data.Model.ModelDTO.Composite
{
    /// <summary>
    /// Latest modification and deletion of a set of rows
    /// </summary>
    public class ChangeDTOC
    {
        #region Properties

        /// <summary>
        /// Latest modification
        /// </summary>
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Latest deletion
        /// </summary>
        public DateTime? LastDeleted { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// One comparable token: the ticks of the later of the two dates, null when both are null
        /// </summary>
        public long? GetCheck()
        {
            if (!LastModified.HasValue && !LastDeleted.HasValue)
            {
                return null;
            }
            long lngModified = LastModified?.Ticks ?? 0;
            long lngDeleted = LastDeleted?.Ticks ?? 0;
            return Math.Max(lngModified, lngDeleted);
        }

        #endregion
    }
}
