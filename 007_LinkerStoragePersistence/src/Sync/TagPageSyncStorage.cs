/*
 * Adapts the shared page-link sync base to the TagPage table: it gives the base the table name and
 * TagID as the location column name, and maps each row into the tuple the base reads.
 */
using System;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync;
using Linker.Storage.Persistence.Model.Table;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// Sync of the TagPage table (links placed with a tag)
    /// </summary>
    public class TagPageSyncStorage : PageSyncStorageBase<TagPageSync>, ITagPageStorage
    {
        internal TagPageSyncStorage(IScopeConnection scopeConnection)
            : base(scopeConnection, TagPageTable.TableName, nameof(TagPageSync.TagID))
        {
        }

        protected override (Guid LocationID, long PageID, bool Deleted, ulong? ServerVersion) Fields(TagPageSync row)
        {
            // The tag's ID fills the LocationID slot, matching the nameof(TagPageSync.TagID)
            // column name passed to the base constructor.
            return (row.TagID, row.PageID, row.Deleted, row.ServerVersion);
        }
    }
}
