using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace Linker.Storage.Contract.Interface.Storage.Relation
{
    /// <summary>
    /// A tag to assign to linked webpage
    /// </summary>
    public interface ITagStorage
        : IListStorageNamed<Guid, Tag>
    {
        /// <summary> For management UI: Find all the names that are the same so user can re-assign links while merging </summary>
        Dictionary<string, List<Tag>> FetchDuplicateName();
    }
}
