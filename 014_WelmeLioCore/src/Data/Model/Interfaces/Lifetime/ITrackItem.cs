using System;

namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    /// <summary>
    /// A row stamped when created and when modified
    /// </summary>
    public interface ITrackItem
    {
        /// <summary>
        /// When the row was created
        /// </summary>
        DateTime DateCreated { get; set; }

        /// <summary>
        /// When the row was last changed
        /// </summary>
        DateTime? DateModified { get; set; }
    }
}
