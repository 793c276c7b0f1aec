using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Common;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageDelta
{
    /// <summary>
    /// Reads a list in full or as the changes since the marks of a DeltaMonitor
    /// </summary>
    public interface IListDeltaStorage<TKey, T>
    {
        /// <summary>
        /// Keys of every live item
        /// </summary>
        IEnumerable<TKey> FetchAllIDs();

        /// <summary>
        /// Items changed since the monitor's last modified mark (all when it has none); moves the mark on
        /// </summary>
        IEnumerable<T> FetchAll(DeltaMonitor deltaMonitor);

        /// <summary>
        /// The time of the latest delete
        /// </summary>
        DateTime? FetchLastDelete();

        /// <summary>
        /// Keys of items deleted since the monitor's last deleted mark; moves the mark on
        /// </summary>
        IEnumerable<TKey> FetchDeleted(DeltaMonitor deltaMonitor);
    }
}
