/*
 * Soft-deletes folders and tags that have nothing live under them and returns how many rows were
 * marked. A row is marked by setting DateModified and DateDeleted to one timestamp and bumping
 * ClientVersion. Each method opens its own update scope from the connection and disposes it before
 * returning. The folder method repeats its count-and-update pass until the count reaches zero,
 * because deleting an empty child can leave its parent empty. The tag method first calls
 * DatabaseOperations.DeleteOrphaned_TagLinks, outside the update scope, before it counts empty
 * tags.
 */
using System;

using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;

using Linker.Storage.Contract.Constant;

using Linker.Storage.Persistence.Helper;

namespace Linker.Storage.Persistence.Macro
{
    public static class RemoveEmptyOperations
    {
        public static int DeleteEmptyFolders(IScopeConnection scopeConnection)
        {
            int intFolderChange = 0;

            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                // A folder qualifies when it is live, no live FolderPage row points at it, and no
                // live folder names it as ParentID. Example: folder A holds only an empty folder
                // B. The first pass deletes B, the second deletes A, the third count is 0, and the
                // method returns 2.
                string strWhereClause = "WHERE Folder.DateDeleted IS NULL AND Folder.ID NOT IN (SELECT FolderID FROM FolderPage WHERE DateDeleted IS NULL) AND Folder.ID NOT IN (SELECT ParentID FROM Folder WHERE DateDeleted IS NULL)";
                // The anonymous parameter is created once, so every pass stamps the same
                // timestamp.
                var paramDate = new { dateChange = DateTime.Now };

                int intCount = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Folder " + strWhereClause);
                while (intCount > 0)
                {
                    DTOMacro.Execute(scopeInstance, "UPDATE Folder SET DateModified = @dateChange, DateDeleted = @dateChange, ClientVersion = ClientVersion + 1 " + strWhereClause, paramDate);

                    // The total adds the count taken just before the matching UPDATE in the same
                    // scope. The return value is therefore the sum of per-pass counts, not a
                    // separate row count from the UPDATE.
                    intFolderChange += intCount;
                    intCount = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Folder " + strWhereClause);
                }
            }

            return intFolderChange;
        }

        public static int DeleteEmptyTags(IScopeConnection scopeConnection)
        {
            int intTagChange = 0;

            DatabaseOperations.DeleteOrphaned_TagLinks(scopeConnection);

            using (IScopeInstance scopeInstance = scopeConnection.EnterUpdate())
            {
                // A tag counts as empty when no TagPage row with a null DateDeleted references it.
                // TagMapper.UpdateEntity clears DateDeleted, so a reused link keeps its tag alive
                // here.
                string strWhereClause = "WHERE Tag.DateDeleted IS NULL AND Tag.ID NOT IN (SELECT TagID FROM TagPage WHERE DateDeleted IS NULL)";
                var paramDate = new { dateChange = DateTime.Now };

                int intCount = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Tag " + strWhereClause);
                while (intCount > 0)
                {
                    DTOMacro.Execute(scopeInstance, "UPDATE Tag SET DateModified = @dateChange, DateDeleted = @dateChange, ClientVersion = ClientVersion + 1 " + strWhereClause, paramDate);

                    intTagChange += intCount;
                    intCount = DTOMacro.ExecuteScalar<int>(scopeInstance, "SELECT COUNT(*) FROM Tag " + strWhereClause);
                }
            }

            return intTagChange;
        }
    }
}
