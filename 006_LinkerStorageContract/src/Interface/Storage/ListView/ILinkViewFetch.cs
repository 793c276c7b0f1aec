using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;

namespace Linker.Storage.Contract.Interface.Storage.ListView
{
    /* ---------------------- User Interface Actions (Stored Procedure) ---------------------- */

    /// <summary>
    /// List of links (joined per page tag)
    /// </summary>
    /// <remarks>Use a factory from the main database interface to specifically create it</remarks>
    public interface ILinkViewFetch
        : IListDeltaStorage<long, LinkView>   // Batch fetch and update
    {
        /// <summary>
        /// Includes folders in request (true) or returns Tags only (false)
        /// </summary>
        bool IncludeFolders { get; }
        /// <summary> Downloads valid local links for a new offline library </summary>
        IEnumerable<LinkURL> FetchAllURLs();
        /// <summary> Downloads valid local favicons for a new offline library </summary>
        IEnumerable<LinkURL> FetchTopURLs(int linkCount);
    }
}
