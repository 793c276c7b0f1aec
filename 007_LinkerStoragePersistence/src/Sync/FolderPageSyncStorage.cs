/*
 * Binds the shared placement sync to the FolderPage table, using FolderID as the location column;
 * the base reads each row's key, removal and server version through Fields when it completes a
 * push or applies a pull.
 */
using System;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// Sync of the FolderPage table (links placed with a folder)
    /// </summary>
    public class FolderPageSyncStorage : PageSyncStorageBase<FolderPageSync>, IFolderPageStorage
    {
        internal FolderPageSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, FolderPageTable.TableName, nameof(FolderPageSync.FolderID))
        {
        }

        protected override (Guid LocationID, long PageID, bool Deleted, ulong? ServerVersion) Fields(FolderPageSync row)
        {
            // The tuple order must match the base's declaration, since FolderID fills the location
            // slot used in its WHERE and INSERT clauses.
            return (row.FolderID, row.PageID, row.Deleted, row.ServerVersion);
        }
    }
}
