/*
 * Checks three rules of the persistence framework under the storage. Nested update scopes commit
 * only when the outermost one ends, as seen from a second SQLite connection that reads only
 * committed data. Opening a file whose Tag table has an older shape upgrades it, keeps its rows,
 * adds indexes named per table, leaves no _migrate tables behind and does not change the schema
 * again on the next open. CheckIntegrity throws for a file that holds plain text.
 */
using System;
using System.IO;
using System.Linq;
using Dapper;
using Linker.Storage.Contract.Model;
using Microsoft.Data.Sqlite;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage;
using WelmeLio.Core.Data.FactorySQLite;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using WelmeLio.Core.Data.Persistance.CRM.Macro;
using Xunit;

namespace Linker.Tests.Storage
{
    /// <summary>
    /// Rules of the persistence framework the document jobs rest on
    /// </summary>
    public class PersistenceFrameworkTests
    {
        [Fact]
        public void NestedScopes_CommitOnceWhenTheOutermostEnds()
        {
            using (var doc = new StorageDocument())
            {
                WebLynxStorage storage = doc.Create();
                // A separate unpooled connection sees only committed rows, so it shows when the
                // scopes commit.
                using (var reader = new SqliteConnection("Data Source=" + doc.FileName + ";Pooling=False"))
                {
                    reader.Open();
                    using (storage.EnterLargeLinkUpdate())
                    {
                        // These adds run inside the outer scope: the storage sees both tags while
                        // the reader still counts none.
                        storage.TagStorage.AddItem(Tag.Create("Red", 1));
                        storage.TagStorage.AddItem(Tag.Create("Blue", 2));
                        Assert.Equal(2, storage.TagStorage.FetchAll().Count());
                        Assert.Equal(0L, reader.ExecuteScalar<long>("SELECT COUNT(*) FROM Tag"));
                    }
                    // Ending the outermost scope commits both rows at once.
                    Assert.Equal(2L, reader.ExecuteScalar<long>("SELECT COUNT(*) FROM Tag"));
                }
            }
        }

        [Fact]
        public void CheckCreateTables_MigratesAnOlderTableKeepingRows_AndNamesIndexesPerTable()
        {
            using (var doc = new StorageDocument())
            {
                using (IScopeConnection db = SQLiteScopeConnection.CreateDataBase(doc.FileName))
                using (IScopeInstance scope = db.EnterUpdate())
                {
                    // An older Tag table with only ID and Name, holding one row.
                    scope.Execute("CREATE TABLE Tag (ID GUID NOT NULL, Name VARCHAR(255) NOT NULL, PRIMARY KEY (ID))");
                    scope.Execute("INSERT INTO Tag (ID, Name) VALUES (@id, 'Old')", new { id = Guid.NewGuid() });
                }
                // Open brings the old table up to date and keeps its row.
                WebLynxStorage storage = doc.Open();
                Assert.Equal("Old", storage.TagStorage.FindItem("Old").Name);
                long lngSchemaVersion;
                using (IScopeInstance scope = doc.Connection.EnterUpdate())
                {
                    // SQLite stores no SQL for the indexes it makes itself for keys, so only
                    // explicitly created indexes are listed.
                    var indexes = scope.FetchAll<string>("SELECT name FROM sqlite_master WHERE type = 'index' AND sql IS NOT NULL").ToList();
                    Assert.Contains("IX_FolderPage_Lookup", indexes);
                    Assert.Contains("IX_TagPage_Lookup", indexes);
                    Assert.Contains("IX_PageLog_Lookup", indexes);
                    Assert.Contains("IX_CheckLock_Lookup", indexes);
                    Assert.Equal(0, scope.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name LIKE '%_migrate'"));
                    // SQLite raises schema_version on every schema change, so an equal value after
                    // reopening shows nothing was rebuilt.
                    lngSchemaVersion = scope.ExecuteScalar<long>("PRAGMA schema_version");
                }
                doc.Close();
                doc.Open();
                using (IScopeInstance scope = doc.Connection.EnterUpdate())
                {
                    // Tables that already match their entities are not rebuilt on open
                    Assert.Equal(lngSchemaVersion, scope.ExecuteScalar<long>("PRAGMA schema_version"));
                }
            }
        }

        [Fact]
        public void CheckIntegrity_ThrowsForAFileThatIsNoDatabase()
        {
            using (var doc = new StorageDocument())
            {
                File.WriteAllText(doc.FileName, "This is not a database file, just some text that is long enough to fill a header.");
                using (IScopeConnection db = SQLiteScopeConnection.OpenDataBase(doc.FileName))
                {
                    // Any exception type is accepted, as long as the check fails.
                    Assert.ThrowsAny<Exception>(() => db.CheckIntegrity());
                }
            }
        }
    }
}
