using System;

namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>
    /// The marks of a delta read kept between reads
    /// </summary>
    public class DeltaRecord
    {
        #region Constructors

        public DeltaRecord()
        {
        }

        /// <summary>
        /// Takes the marks of the monitor
        /// </summary>
        public DeltaRecord(DeltaMonitor deltaMonitor)
        {
            if (deltaMonitor != null)
            {
                LastModified = deltaMonitor.LastModified;
                LastDeleted = deltaMonitor.LastDeleted;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Latest modification seen
        /// </summary>
        public DateTime? LastModified { get; set; }

        /// <summary>
        /// Latest deletion seen
        /// </summary>
        public DateTime? LastDeleted { get; set; }

        #endregion
    }
}
