using System.Collections.Generic;

namespace Linker.WPFGUI.Interfaces
{
    /// <summary>
    /// Accounts for links that might be missing/obsolete from a data-source, and how to probe them again.
    /// </summary>
    public interface IRefreshableLinks : IRefreshable
    {
        #region - Interface - Query
        /// <summary>
        /// IDs of the links this view shows, so they can be probed again.
        /// </summary>
        IEnumerable<long> GetLinkIDs();
        #endregion

        #region - Interface - Events

        /// <summary>
        /// Raised when the set returned by GetLinkIDs changes.
        /// </summary>
        event System.EventHandler LinksIDsChanged;

        #endregion
    }
}
