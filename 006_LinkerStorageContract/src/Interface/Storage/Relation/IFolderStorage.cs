using System;
using System.Collections.Generic;
using System.Linq;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace Linker.Storage.Contract.Interface.Storage.Relation
{
    /// <summary>
    /// Grouping of links
    /// </summary>
    public interface IFolderStorage
        : ITreeStorage<Guid, Folder>
    {
        /// <summary> For management UI: Find all the names that are the same so user can re-assign links while merging </summary>
        Dictionary<string, List<Folder>> FetchDuplicateName();

        /// <summary>
        /// Select multiple children (but not all) from the same parent, not nested more than one more generation
        /// </summary>
        IEnumerable<Folder> FetchChildren(IEnumerable<Guid> enumParentIDs);

        /// <summary>
        /// Move folder children from one parent to another - does not support nested children, only direct children
        /// </summary>
        void MoveChildren(Guid parentFromID, Guid parentToID);
    }
}
