/*
 * Builds a small places.sqlite with Microsoft.Data.Sqlite and runs the Firefox import extraction
 * on it, with a ManualResetEventSlim to wait for the callback. MakePlaces writes four tables:
 * places for URLs, bookmarks for the tree of containers, bookmarks and tag entries, and two
 * annotation tables for a description. The test checks which bookmark rows become links and which
 * folders, tags and description each one gets. Its temporary directory is deleted whatever the
 * outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Interface;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Linker.Tests.FireFox
{
    public class FirefoxImportTests
    {
        /// <summary>
        /// A places.sqlite in Firefox's layout: roots, a folder, a bookmark, a tag and a description.
        /// </summary>
        private static void MakePlaces(string strFile)
        {
            // With pooling off, no pooled connection keeps the file open after this method
            // returns. That lets the import open the file and the test delete the folder.
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strFile, Pooling = false }.ToString()))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    // Type 2 rows are containers and type 1 rows point at a place through fk. Rows
                    // 1 to 4 are the root and its menu, toolbar and tags children. Row 6 bookmarks
                    // place 1 in folder News under menu. Row 8 files place 1 under tag folder
                    // "reading". Row 9 bookmarks place 2 on the toolbar. The annotation gives item
                    // 6 a description.
                    command.CommandText =
                        "CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url LONGVARCHAR, title LONGVARCHAR);" +
                        "CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, type INTEGER, fk INTEGER DEFAULT NULL, parent INTEGER, position INTEGER, title LONGVARCHAR, guid TEXT);" +
                        "CREATE TABLE moz_anno_attributes (id INTEGER PRIMARY KEY, name VARCHAR(32) UNIQUE NOT NULL);" +
                        "CREATE TABLE moz_items_annos (id INTEGER PRIMARY KEY, item_id INTEGER NOT NULL, anno_attribute_id INTEGER, content LONGVARCHAR);" +
                        "INSERT INTO moz_places VALUES (1, 'https://example.org/page', 'Page title'), (2, 'https://example.net/', 'Net');" +
                        "INSERT INTO moz_bookmarks VALUES (1, 2, NULL, 0, 0, '', 'root________'), (2, 2, NULL, 1, 0, 'menu', 'menu________')," +
                        " (3, 2, NULL, 1, 1, 'toolbar', 'toolbar_____'), (4, 2, NULL, 1, 2, 'tags', 'tags________')," +
                        " (5, 2, NULL, 2, 0, 'News', 'folder000001'), (6, 1, 1, 5, 0, 'Example page', 'bookmark0001')," +
                        " (7, 2, NULL, 4, 0, 'reading', 'tag000000001'), (8, 1, 1, 7, 0, NULL, 'tagentry0001')," +
                        " (9, 1, 2, 3, 0, 'Net', 'bookmark0002');" +
                        "INSERT INTO moz_anno_attributes VALUES (1, 'bookmarkProperties/description');" +
                        "INSERT INTO moz_items_annos VALUES (1, 6, 1, 'About the example');";
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void FirefoxImportGivesBookmarksWithFoldersTagsAndDescription()
        {
            string strDirectory = Path.Combine(Path.GetTempPath(), "linker-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDirectory);
            try
            {
                string strFile = Path.Combine(strDirectory, "places.sqlite");
                MakePlaces(strFile);

                using ManualResetEventSlim done = new ManualResetEventSlim(false);
                // The file path goes in with null text. The callback only signals, and the result
                // is read from the returned tracker after the wait.
                ITracker<ImportExtractResult> tracker = AsyncExchangeShared.StartImportExtract(new[] { strFile }, null, ImportSource.Firefox, t => done.Set());
                // Ten-second bound; false means the job never called back.
                Assert.True(done.Wait(10000));
                Assert.True(tracker.IsSucessful());
                LinkEx[] links = tracker.Result.Links.OrderBy(l => l.PageURL).ToArray();

                // The entry below the tag folder marks a tag and is no link.
                Assert.Equal(new[] { "https://example.net/", "https://example.org/page" }, links.Select(l => l.PageURL));
                LinkEx linkPage = links[1];
                Assert.Equal("Example page", linkPage.Name);
                // The folder path joins container titles below the root with '/': menu, then News,
                // gives menu/News.
                Assert.Equal(new[] { "menu/News" }, linkPage.Folders);
                // The tag comes from the title of the tag folder holding an entry for the same
                // place, not from the bookmark row.
                Assert.Equal(new[] { "reading" }, linkPage.Tags);
                Assert.Equal("About the example", linkPage.MetaData.GetValue(MetaID.PageDescription, string.Empty));
                // After ordering, links[0] is example.net, bookmarked directly on the toolbar with
                // no tag entry.
                Assert.Equal(new[] { "toolbar" }, links[0].Folders);
                Assert.Empty(links[0].Tags);
            }
            finally
            {
                Directory.Delete(strDirectory, true);
            }
        }
    }
}
