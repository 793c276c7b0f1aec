using System.Collections.Generic;
using System.Threading.Tasks;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Batch
{
    // Private page notes customzied for each of the links with the same url hostname (same site)

    /// <summary>
    /// Retreive and update generic notes for one or multiple pages
    /// </summary>
    public interface ILinkListNoteStorage
    {

        /// <summary>
        /// Fetch note for single page
        /// </summary>
        LinkNote FetchItem(ILinkIDEquate linkUrl);

        /// <summary>  Parallel fetch item </summary>
        IEnumerable<LinkNote> FetchItems(IEnumerable<ILinkIDEquate> enumLinks);

        /// <summary>
        /// Delete one or more pages notes
        /// </summary>
        void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks);

    }
}
