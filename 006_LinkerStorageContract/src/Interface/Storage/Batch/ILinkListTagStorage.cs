using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.Storage.Contract.Interface.Storage.Batch
{
    /// <summary>
    /// Retreive and update tagsfor multiple pages
    /// </summary>
    public interface ILinkListTagStorage
    {
        /// <summary> Fetch all tags of a group of page links (from the edit page, which allows mupltiple selects) </summary>
        IEnumerable<LinkTag> FetchTags(IEnumerable<ILinkID> enumLinks);

        /// <summary> Set/overwrite current tag set with </summary>
        void SetTag(IEnumerable<ILinkID> enumLinks, Guid guidTag);

        /// <summary> Used to move tag links to another tag, skipping already linked, during deletes of a tag with it as starting anchor </summary>
        void MoveTagPages(Guid guidTagFrom, Guid guidTagTo);

        /// <summary> Remove assigned tag </summary>
        void ClearTag(IEnumerable<ILinkID> enumLinks, Guid guidTag);

        /// <summary> Remove all tags </summary>
        void ClearTags(IEnumerable<ILinkID> enumLinks);
    }
}
