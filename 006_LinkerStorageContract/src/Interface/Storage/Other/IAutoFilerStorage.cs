using System;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;

namespace Linker.Storage.Contract.Interface.Storage.Other
{
    /// <summary>
    /// Automatically assigns folder to pages as link list loads
    /// </summary>
    public interface IAutoFilerStorage
        : IListStorageNamed<Guid, AutoFilerRef>
    {
        /// <summary> Fetch the one property allowed to be edited </summary>
        string FetchData(Guid id);
        /// <summary> Save data property </summary>
        void UpdateData(Guid id, string strValue);
    }
}
