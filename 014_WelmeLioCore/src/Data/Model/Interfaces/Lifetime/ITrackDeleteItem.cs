using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    /// <summary>
    /// A row deleted softly: it stays, marked with the time of deletion
    /// </summary>
    public interface ITrackDeleteItem
    {
        /// <summary>
        /// When the row was deleted, null while live
        /// </summary>
        DateTime? DateDeleted { get; set; }
    }
}
