using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Interface.Common;

namespace Linker.Storage.Contract.Interface.Storage.ListView
{
    /// <summary>
    /// List of links (joined per page tag) to alter
    /// </summary>
    /// <remarks>Use a factory from the main database interface to specifically create it</remarks>
    public interface ILinkViewUpdate
    {
        /* --------------- Folder/Item Management --------------- */

        // Fetching is handled by ILinkViewFetch, returning an enumerable, which is saved to database with an optimal (if provided) generic Save method

        /// <summary> Add new item </summary>
        void AddItem(LinkView item);

        /// <summary> Update backing store view </summary>
        void UpdateItem(LinkView item);

        /// <summary> Delete item from database </summary>
        void DeleteItem(LinkView item);

        /* --------------- Link Management --------------- */

        /// <summary> Add link </summary>
        void AddLink(ILinkID linkEdit);

        /// <summary>  Used for the ItemView partial, which displays one links across all pages </summary>
        void DeleteLink(ILinkID linkUrl);
    }
}
