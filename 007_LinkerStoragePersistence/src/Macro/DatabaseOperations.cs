/*
 * Maintains the local link database through static helpers that each take an IScopeConnection and
 * open an update scope around each group of SQL statements. CheckCreateTables brings each entity
 * table in line with the shape its entity type defines, rebuilding any table whose live schema
 * differs. CopyTables moves the rows of fifteen tables from one connection to another, parent
 * tables before link tables. The cleanup methods fall into two groups. The DeleteOrphaned_*
 * methods soft-delete rows by stamping DateDeleted and raising ClientVersion, or by clearing the
 * text for notes, while RemoveDeleted and the RemoveOrphaned_* methods physically delete rows.
 * Folders marked by DeleteOrphaned_Folders and notes blanked by DeleteOrphaned_LinkNotes are the
 * kinds of rows RemoveDeleted later deletes.
 */
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Persistence.Model.Table;
using Linker.Storage.Persistence.Storage.Relation;
using WelmeLio.Core.Data.Persistance;
using WelmeLio.Core.Data.Persistance.CRM.Helper;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using WelmeLio.Core.Data.Persistance.Helper;
using WelmeLio.Core.Data.Schema.Extensions;
using System;
using System.Collections.Generic;

namespace Linker.Storage.Persistence.Macro
{
    public static class DatabaseOperations
    {
        /// <summary>
        /// Runs CheckMigrateTable for sixteen entity types one after another, and each call is
        /// independent. A table that already matches its entity definition is left as it is, and
        /// only missing or differing tables are created or rebuilt. The list includes
        /// CheckLockEntity, which CopyTables does not copy.
        /// </summary>
        public static void CheckCreateTables(IScopeConnection scopeConnection)
        {
            CheckMigrateTable<PageEntity>(scopeConnection);
            CheckMigrateTable<SiteEntity>(scopeConnection);
            CheckMigrateTable<PageOnlineEntity>(scopeConnection);
            CheckMigrateTable<SiteOnlineEntity>(scopeConnection);
            CheckMigrateTable<FolderEntity>(scopeConnection);
            CheckMigrateTable<FolderPageEntity>(scopeConnection);
            CheckMigrateTable<TagEntity>(scopeConnection);
            CheckMigrateTable<TagPageEntity>(scopeConnection);
            CheckMigrateTable<PageLogEntity>(scopeConnection);
            CheckMigrateTable<PageNoteEntity>(scopeConnection);
            CheckMigrateTable<OnlineContentEntity>(scopeConnection);
            CheckMigrateTable<OnlineIconEntity>(scopeConnection);
            CheckMigrateTable<OnlineMetaEntity>(scopeConnection);
            CheckMigrateTable<SettingEntity>(scopeConnection);
            CheckMigrateTable<AutoFilerEntity>(scopeConnection);
            CheckMigrateTable<CheckLockEntity>(scopeConnection);
        }
        /// <summary>
        /// Copies each table through CopyTable, which catches its own exceptions, so a table that
        /// fails does not stop the tables after it. The per-table row counts it returns are
        /// discarded. CopyTable only inserts, so the destination tables must already exist, for
        /// example after CheckCreateTables has run on the destination connection.
        /// </summary>
        public static void CopyTables(IScopeConnection scopeConnectionFrom, IScopeConnection scopeConnectionTo)
        {
            //copy for referential integrity
            CopyTable<FolderEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<TagEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<PageEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<SiteEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<FolderPageEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<TagPageEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<PageOnlineEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<SiteOnlineEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<PageNoteEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<SettingEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<AutoFilerEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<PageLogEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<OnlineContentEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<OnlineIconEntity>(scopeConnectionFrom, scopeConnectionTo);
            CopyTable<OnlineMetaEntity>(scopeConnectionFrom, scopeConnectionTo);
        }
        /// <summary>
        /// Deletes stored links whose SiteID and PageID no longer match what LinkURL derives from
        /// the stored URL.
        /// </summary>
        public static void RemoveBadLinkIDs(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                var linkStorage = new LinkIDStorage(scopeConnection);
                // Keys are collected first and removed only after the GetAllLinks loop has
                // finished, so the set being enumerated is not changed while it is read.
                var deleteKeys = new List<LinkURL>();
                foreach (var itemSrch in linkStorage.GetAllLinks())
                {
                    // Any exception from the LinkURL constructor marks the row as bad, so an
                    // unparsable URL is removed instead of ending the pass.
                    try
                    {
                        var test = new LinkURL(itemSrch.URL);
                        // Example: a row stored with SiteID 5 whose URL now parses to SiteID 7 is
                        // queued for deletion, while a row where both IDs agree is kept.
                        if (itemSrch.SiteID != test.SiteID || itemSrch.PageID != test.PageID)
                        {
                            deleteKeys.Add(itemSrch);
                        }
                    }
                    catch (Exception)
                    {
                        deleteKeys.Add(itemSrch);
                    }
                }
                foreach (var deleteKey in deleteKeys)
                {
                    linkStorage.DeleteLinkPage(deleteKey);
                }
            }
        }
        /// <summary>
        /// Empties the CheckLock table with one unconditional DELETE, discarding every row in it.
        /// </summary>
        public static void CleanState(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {CheckLockTable.TableName}");
            }
        }
        /// <summary>
        /// Hard-deletes folders, tags and pages that have a DateDeleted value, plus notes whose
        /// Note is NULL, which is how DeleteOrphaned_LinkNotes marks them. Link, log and online
        /// tables are not touched here. The RemoveOrphaned_* methods clear rows left pointing at
        /// the purged records.
        /// </summary>
        public static void RemoveDeleted(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {FolderTable.TableName} WHERE {FolderTable.DateDeleted} IS NOT NULL");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {TagTable.TableName} WHERE {TagTable.DateDeleted} IS NOT NULL");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageTable.TableName} WHERE {PageTable.DateDeleted} IS NOT NULL");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageNoteTable.TableName} WHERE {PageNoteTable.Note} IS NULL");
            }
        }
        /// <summary>
        /// Physically deletes folders whose parent is neither KnownFolder.Home nor an existing
        /// folder row.
        /// </summary>
        public static void RemoveOrphaned_Folders(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // The single root ID is passed as an array so the SQL can test NOT IN
                // @rootFolders. Folders directly under Home are therefore never treated as
                // orphans, even if no folder row has that ID.
                var timeChange = new { rootFolders = new[] { KnownFolder.Home } };
                var whereClause = $"WHERE {FolderTable.TableName}.{FolderTable.ParentID} NOT IN @rootFolders " +
                     $"AND {FolderTable.TableName}.{FolderTable.ParentID} NOT IN " +
                     $"(SELECT {FolderTable.TableName}.{FolderTable.ID} FROM {FolderTable.TableName})";
                var orphanCount = DTOMacro.ExecuteScalar<int>(scopeInstance, $"SELECT COUNT(*) FROM {FolderTable.TableName} {whereClause}", timeChange);
                // One DELETE removes only the current orphans, and their children become orphans
                // afterwards, so the count is re-read and the delete repeated until none remain.
                // Example: if A's parent is missing and B sits under A and C under B, the passes
                // delete A, then B, then C, and the fourth count returns 0.
                while (orphanCount > 0)
                {
                    DTOMacro.Execute(scopeInstance, $"DELETE FROM {FolderTable.TableName} {whereClause}", timeChange);
                    orphanCount = DTOMacro.ExecuteScalar<int>(scopeInstance,
                        $"SELECT COUNT(*) FROM {FolderTable.TableName} {whereClause}", timeChange);
                }
            }
        }
        public static void RemoveOrphaned_FolderLinks(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                var timeChange = new { rootFolders = new[] { KnownFolder.Home } };
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {FolderPageTable.TableName} " +
                    $"WHERE {FolderPageTable.TableName}.{FolderPageTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {FolderPageTable.TableName} " +
                    $"WHERE ({FolderPageTable.TableName}.{FolderPageTable.FolderID} NOT IN @rootFolders) " +
                    $"AND ({FolderPageTable.TableName}.{FolderPageTable.FolderID} NOT IN " +
                    $"(SELECT {FolderTable.TableName}.{FolderTable.ID} FROM {FolderTable.TableName}))", timeChange);
            }
        }
        /// <summary>
        /// Physically deletes tag-page links whose page or tag row is gone. Unlike the folder case
        /// there is no root exception, so every TagID must match an existing tag.
        /// </summary>
        public static void RemoveOrphaned_TagLinks(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {TagPageTable.TableName} " +
                    $"WHERE {TagPageTable.TableName}.{TagPageTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {TagPageTable.TableName} " +
                    $"WHERE {TagPageTable.TableName}.{TagPageTable.TagID} NOT IN " +
                    $"(SELECT {TagTable.TableName}.{TagTable.ID} FROM {TagTable.TableName})");
            }
        }
        /// <summary>
        /// Physically deletes site and online data that no page reaches any more. The order follows
        /// the dependencies: sites first, then site-online rows for the removed sites, then icons
        /// whose path no remaining online site uses. A single call therefore also clears icons
        /// freed by the site removals. The remaining statements drop page-online, log, note,
        /// content and meta rows whose PageID has no page.
        /// </summary>
        public static void RemoveOrphaned_Link(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {SiteTable.TableName} " +
                    $"WHERE {SiteTable.TableName}.{SiteTable.ID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.SiteID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {SiteOnlineTable.TableName} " +
                    $"WHERE {SiteOnlineTable.TableName}.{SiteOnlineTable.SiteID} NOT IN " +
                    $"(SELECT {SiteTable.TableName}.{SiteTable.ID} FROM {SiteTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineIconTable.TableName} " +
                    $"WHERE {OnlineIconTable.TableName}.{OnlineIconTable.IconPath} NOT IN " +
                    $"(SELECT {SiteOnlineTable.TableName}.{SiteOnlineTable.IconPath} FROM {SiteOnlineTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageOnlineTable.TableName} " +
                    $"WHERE {PageOnlineTable.TableName}.{PageOnlineTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageLogTable.TableName} " +
                    $"WHERE {PageLogTable.TableName}.{PageLogTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageNoteTable.TableName} " +
                    $"WHERE {PageNoteTable.TableName}.{PageNoteTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineContentTable.TableName} " +
                    $"WHERE {OnlineContentTable.TableName}.{OnlineContentTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineMetaTable.TableName} " +
                    $"WHERE {OnlineMetaTable.TableName}.{OnlineMetaTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
            }
        }

        /// <summary>
        /// Soft-deletes folders whose parent is neither Home nor a live folder. Instead of removing
        /// the row, it stamps DateModified and DateDeleted with one timestamp and adds 1 to
        /// ClientVersion.
        /// </summary>
        public static void DeleteOrphaned_Folders(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // DateTime.Now is read once, so every folder marked in this call, across all
                // passes, gets the same timestamp.
                var timeChange = new { dateChange = DateTime.Now, rootFolders = new[] { KnownFolder.Home } };
                // Both the outer filter and the subquery ignore folders that already have a
                // DateDeleted. A live folder whose parent is only soft-deleted therefore counts as
                // orphaned.
                var whereClause = $"WHERE {FolderTable.TableName}.{FolderTable.DateDeleted} IS NULL " +
                     $"AND {FolderTable.TableName}.{FolderTable.ParentID} NOT IN @rootFolders " +
                     $"AND {FolderTable.TableName}.{FolderTable.ParentID} NOT IN " +
                     $"(SELECT {FolderTable.TableName}.{FolderTable.ID} FROM {FolderTable.TableName} " +
                     $"WHERE {FolderTable.DateDeleted} IS NULL)";
                var orphanCount = DTOMacro.ExecuteScalar<int>(scopeInstance, $"SELECT COUNT(*) FROM {FolderTable.TableName} {whereClause}", timeChange);
                // Each UPDATE marks the current orphans, and marked rows drop out of the
                // DateDeleted IS NULL filter. The live children of those rows then become orphans
                // for the next pass. Example: if X is already marked, A and B are live children of
                // X, and C is under A, pass one marks A and B, pass two marks C, and the next
                // count is 0.
                while (orphanCount > 0)
                {
                    DTOMacro.Execute(scopeInstance, $"UPDATE {FolderTable.TableName} SET {FolderTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                        $"{FolderTable.DateDeleted} = @{nameof(timeChange.dateChange)}, {FolderTable.ClientVersion} = {FolderTable.ClientVersion} + 1 " +
                        $" {whereClause}", timeChange);

                    orphanCount = DTOMacro.ExecuteScalar<int>(scopeInstance,
                        $"SELECT COUNT(*) FROM {FolderTable.TableName} {whereClause}", timeChange);
                }
            }
        }
        /// <summary>
        /// Soft-deletes folder-page links whose page is missing or soft-deleted, then links whose
        /// folder is neither Home nor a live folder. Both steps use the same single-timestamp and
        /// ClientVersion + 1 stamping as DeleteOrphaned_Folders.
        /// </summary>
        public static void DeleteOrphaned_FolderLinks(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                var timeChange = new { dateChange = DateTime.Now, rootFolders = new[] { KnownFolder.Home } };
                DTOMacro.Execute(scopeInstance, $"UPDATE {FolderPageTable.TableName} SET {FolderPageTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                    $"{FolderPageTable.DateDeleted} = @{nameof(timeChange.dateChange)}, {FolderPageTable.ClientVersion} = {FolderPageTable.ClientVersion} + 1 " +
                    $"WHERE {FolderPageTable.TableName}.{FolderPageTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName} " +
                    $"WHERE {PageTable.DateDeleted} IS NULL)", timeChange);
                DTOMacro.Execute(scopeInstance, $"UPDATE {FolderPageTable.TableName} SET {FolderPageTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                    $"{FolderPageTable.DateDeleted} = @{nameof(timeChange.dateChange)}, {FolderPageTable.ClientVersion} = {FolderPageTable.ClientVersion} + 1 " +
                    $"WHERE ({FolderPageTable.TableName}.{FolderPageTable.FolderID} NOT IN @rootFolders) " +
                    $"AND ({FolderPageTable.TableName}.{FolderPageTable.FolderID} NOT IN " +
                    $"(SELECT {FolderTable.TableName}.{FolderTable.ID} FROM {FolderTable.TableName} " +
                    $"WHERE {FolderTable.DateDeleted} IS NULL))", timeChange);
            }
        }
        /// <summary>
        /// Applies the same two-step soft delete to tag-page links: first links to missing or
        /// soft-deleted pages, then links to missing or soft-deleted tags. No root tag is exempt.
        /// </summary>
        public static void DeleteOrphaned_TagLinks(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                var timeChange = new { dateChange = DateTime.Now };
                DTOMacro.Execute(scopeInstance, $"UPDATE {TagPageTable.TableName} SET {TagPageTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                    $"{TagPageTable.DateDeleted} = @{nameof(timeChange.dateChange)}, {TagPageTable.ClientVersion} = {TagPageTable.ClientVersion} + 1 " +
                    $"WHERE {TagPageTable.TableName}.{TagPageTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName} " +
                    $"WHERE {PageTable.DateDeleted} IS NULL)", timeChange);
                DTOMacro.Execute(scopeInstance, $"UPDATE {TagPageTable.TableName} SET {TagPageTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                    $"{TagPageTable.DateDeleted} = @{nameof(timeChange.dateChange)}, {TagPageTable.ClientVersion} = {TagPageTable.ClientVersion} + 1 " +
                    $"WHERE {TagPageTable.TableName}.{TagPageTable.TagID} NOT IN " +
                    $"(SELECT {TagTable.TableName}.{TagTable.ID} FROM {TagTable.TableName} " +
                    $"WHERE {TagTable.DateDeleted} IS NULL)", timeChange);
            }
        }
        /// <summary>
        /// Marks the notes of missing or soft-deleted pages by setting Note to NULL and updating
        /// DateModified and ClientVersion. The row itself stays until RemoveDeleted deletes notes
        /// with a NULL Note.
        /// </summary>
        public static void DeleteOrphaned_LinkNotes(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                var timeChange = new { dateChange = DateTime.Now };
                DTOMacro.Execute(scopeInstance, $"UPDATE {PageNoteTable.TableName} SET {PageNoteTable.DateModified} = @{nameof(timeChange.dateChange)}, " +
                    $"{PageNoteTable.Note} = NULL, {PageNoteTable.ClientVersion} = {PageNoteTable.ClientVersion} + 1 " +
                    $"WHERE {PageNoteTable.TableName}.{PageNoteTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName} " +
                    $"WHERE {PageTable.DateDeleted} IS NULL)", timeChange);
            }
        }
        /// <summary>
        /// Runs the same physical cleanup as RemoveOrphaned_Link, in the same dependency order,
        /// except that page notes are left in place.
        /// </summary>
        public static void RemoveOrphaned_LinkUnsynced(IScopeConnection scopeConnection)
        {
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {SiteTable.TableName} " +
                    $"WHERE {SiteTable.TableName}.{SiteTable.ID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.SiteID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {SiteOnlineTable.TableName} " +
                    $"WHERE {SiteOnlineTable.TableName}.{SiteOnlineTable.SiteID} NOT IN " +
                    $"(SELECT {SiteTable.TableName}.{SiteTable.ID} FROM {SiteTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineIconTable.TableName} " +
                    $"WHERE {OnlineIconTable.TableName}.{OnlineIconTable.IconPath} NOT IN " +
                    $"(SELECT {SiteOnlineTable.TableName}.{SiteOnlineTable.IconPath} FROM {SiteOnlineTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageOnlineTable.TableName} " +
                    $"WHERE {PageOnlineTable.TableName}.{PageOnlineTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {PageLogTable.TableName} " +
                    $"WHERE {PageLogTable.TableName}.{PageLogTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineContentTable.TableName} " +
                    $"WHERE {OnlineContentTable.TableName}.{OnlineContentTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
                DTOMacro.Execute(scopeInstance, $"DELETE FROM {OnlineMetaTable.TableName} " +
                    $"WHERE {OnlineMetaTable.TableName}.{OnlineMetaTable.PageID} NOT IN " +
                    $"(SELECT {PageTable.TableName}.{PageTable.ID} FROM {PageTable.TableName})");
            }
        }

        /// <summary>
        /// Reads every row of TTable from the source and inserts each one into the destination,
        /// returning the number of inserts made.
        /// </summary>
        private static int CopyTable<TTable>(IScopeConnection scopeConnectionFrom, IScopeConnection scopeConnectionTo)
        {
            int rv = 0;
            // Any exception from the operator lookup, the fetch or an insert is caught and ends
            // the copy of this table. The return value is then the count of inserts that finished
            // before it.
            try
            {
                // The CRUD operator is looked up once through the source connection and then used
                // for both the fetch and the inserts.
                var cDTO = CRUDOperatorCache.Operator<TTable>(scopeConnectionFrom);
                // All inserts for the table run inside one update scope on the destination, while
                // the rows are fetched through the source connection.
                using (var cInstance = scopeConnectionTo.EnterUpdate())
                {
                    foreach (var itemDTO in cDTO.FetchAll(scopeConnectionFrom))
                    {
                        cDTO.Insert(scopeConnectionTo, itemDTO);
                        rv++;
                    }
                }
            }
            catch (Exception)
            {
            }
            return rv;
        }
        /// <summary>
        /// Brings one table in line with the definition that DTOParser derives from TTable,
        /// creating it, rebuilding it with its rows, or leaving it alone.
        /// </summary>
        private static void CheckMigrateTable<TTable>(IScopeConnection scopeConnection)
        {
            var parser = new DTOParser();
            var helper = new TableToSql(scopeConnection.Factory);

            var tableDefCurrent = parser.GetTableDefinition<TTable>();
            WelmeLio.Core.Data.Schema.Model.Table tableDefMigrate = null;
            string tableBackupName = null;

            //see if we need to migrate
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // The existence check returns the stored table SQL, or null when the table is
                // absent. Only an existing table has its live schema read back and compared.
                var tableSql = DTOMacro.ExecuteScalar<string>(scopeInstance, helper.TableExistsStatement(tableDefCurrent));
                if (tableSql != null)
                {
                    tableDefMigrate = SchemaExchange.FromTable(scopeInstance.Connection, tableDefCurrent.Name, scopeConnection.Factory.TypeConverter);
                    var changed = tableDefCurrent.IsDifferent(tableDefMigrate);
                    // An identical table returns here, so neither the rebuild nor the index
                    // creation runs for it.
                    if (changed == false)
                        return;
                }
            }
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                if (tableDefMigrate != null)
                {
                    // The changed table is kept under its name plus "_migrate", so a table named X
                    // becomes X_migrate. This frees the name for the CREATE TABLE that follows,
                    // which must come after the rename.
                    tableBackupName = tableDefCurrent.Name + "_migrate";
                    DTOMacro.Execute(scopeInstance, helper.RenameTableStatement(tableDefCurrent, tableBackupName));
                }
                // A missing table reaches this point with tableDefMigrate still null, so it is
                // simply created with no rename or copy.
                DTOMacro.Execute(scopeInstance, helper.CreateTableStatement(tableDefCurrent));
            }
            if (tableBackupName != null)
            {
                using (var scopeInstance = scopeConnection.EnterUpdate())
                {
                    // Rows are copied from the backup using both the new and the old definitions.
                    // The backup is dropped in the same scope, and only after that insert.
                    DTOMacro.Execute(scopeInstance, helper.MakeInsertIntoStatement(tableDefCurrent, tableDefMigrate, tableBackupName));
                    DTOMacro.Execute(scopeInstance, helper.DeleteTableStatement(tableBackupName));
                }
            }
            using (var scopeInstance = scopeConnection.EnterUpdate())
            {
                // Indexes are created for new and rebuilt tables, and a definition with no index
                // list skips this step.
                if (tableDefCurrent.Indexes != null)
                {
                    foreach (var itemIndex in tableDefCurrent.Indexes)
                        DTOMacro.Execute(scopeInstance, helper.CreateTableIndexStatement(itemIndex));
                }
            }
        }
    }
}
