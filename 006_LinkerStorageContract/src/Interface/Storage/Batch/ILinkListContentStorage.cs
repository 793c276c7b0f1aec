using System.Collections.Generic;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Batch
{
    // Source page contents - links, descriptions, images (as separate store for n-n)

    /// <summary>
    /// Retreive and update saved content for multiple pages
    /// </summary>
    public interface ILinkListContentStorage
    {
        /// <summary>  Atomic (all succeed or all fail) </summary>
        IEnumerable<LinkContent> FetchItems(IEnumerable<ILinkIDEquate> enumLinks);

        /// <summary>
        /// Delete one or more pages contents
        /// </summary>
        void DeleteItems(IEnumerable<ILinkIDEquate> enumLinks);
    }
}
