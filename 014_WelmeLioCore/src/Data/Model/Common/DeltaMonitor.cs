using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.Lifetime;

namespace WelmeLio.Core.Data.Model.Common
{
    /// <summary>
    /// Working copy of a DeltaRecord during a read; the Check methods only move the marks forward
    /// </summary>
    public class DeltaMonitor
    {
        #region Fields

        private DateTime? _dateLastModified;
        private DateTime? _dateLastDeleted;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts from the record's marks; a null record starts empty
        /// </summary>
        public DeltaMonitor(DeltaRecord deltaRecord)
        {
            if (deltaRecord != null)
            {
                _dateLastModified = deltaRecord.LastModified;
                _dateLastDeleted = deltaRecord.LastDeleted;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Latest modification seen
        /// </summary>
        public DateTime? LastModified => _dateLastModified;

        /// <summary>
        /// Latest deletion seen
        /// </summary>
        public DateTime? LastDeleted => _dateLastDeleted;

        #endregion

        #region Methods

        /// <summary>
        /// Moves the modified mark to the item's modification (or creation) time when later
        /// </summary>
        public void CheckModified(ITrackItem item)
        {
            CheckModified(item.DateModified ?? item.DateCreated);
        }

        /// <summary>
        /// Moves the modified mark to the latest of the dates when later
        /// </summary>
        public void CheckModified(IEnumerable<DateTime?> enumDates)
        {
            foreach (DateTime? date in enumDates)
            {
                CheckModified(date);
            }
        }

        /// <summary>
        /// Moves the deleted mark to the item's deletion time when later
        /// </summary>
        public void CheckDeleted(ITrackDeleteItem item)
        {
            CheckDeleted(item.DateDeleted);
        }

        /// <summary>
        /// Moves the deleted mark to the date when later
        /// </summary>
        public void CheckDeleted(DateTime? dateDeleted)
        {
            if (dateDeleted.HasValue && (!_dateLastDeleted.HasValue || dateDeleted.Value > _dateLastDeleted.Value))
            {
                _dateLastDeleted = dateDeleted;
            }
        }

        private void CheckModified(DateTime? dateModified)
        {
            if (dateModified.HasValue && (!_dateLastModified.HasValue || dateModified.Value > _dateLastModified.Value))
            {
                _dateLastModified = dateModified;
            }
        }

        #endregion
    }
}
