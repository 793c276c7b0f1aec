using System;
using System.IO;
using System.Linq;
using Linker.Storage.FireFox.Contract.Model;
using Linker.Storage.FireFox.Persistence;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Linker.Tests.FireFox
{
    public class FirefoxStorageTests
    {
        /// <summary>
        /// A places.sqlite in Firefox's layout: roots, a folder, a bookmark, a tag and a description.
        /// </summary>
        private static void MakePlaces(string strFile)
        {
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strFile, Pooling = false }.ToString()))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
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
        public void ReadsBookmarksWithFoldersTagsAndDescription()
        {
            string strDirectory = Path.Combine(Path.GetTempPath(), "linker-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDirectory);
            try
            {
                string strFile = Path.Combine(strDirectory, "places.sqlite");
                MakePlaces(strFile);

                using (FirefoxStorage storage = FirefoxStorage.Open(strFile))
                {
                    FirefoxLink[] links = storage.Links.FetchAll().ToArray();

                    // The entry below the tag folder marks a tag and is no link.
                    Assert.Equal(new[] { "https://example.org/page", "https://example.net/" }, links.Select(l => l.URL));
                    Assert.Equal("Example page", links[0].Title);
                    Assert.Equal("menu/News", storage.Folders.GetPath(links[0].ID));
                    Assert.Equal("toolbar", storage.Folders.GetPath(links[1].ID));
                    Assert.Equal(new[] { "reading" }, storage.Tags.FetchNames(links[0].ID));
                    Assert.Empty(storage.Tags.FetchNames(links[1].ID));

                    FirefoxAttribute attribute = Assert.Single(storage.Attributes.Fetch(links[0].ID));
                    Assert.Equal("description", attribute.Name);
                    Assert.Equal("About the example", attribute.Value);
                }
            }
            finally
            {
                Directory.Delete(strDirectory, true);
            }
        }
    }
}
