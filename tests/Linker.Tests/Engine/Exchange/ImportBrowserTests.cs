/*
 * Runs the one-step import job, StartImportExtractDirect, on browser sources built in temp
 * folders. These are a Bookmarks JSON file found by the profile search, a places SQLite database
 * and a folder of Internet shortcuts. Each import names its target with a backslash, and the
 * asserts expect stored folders joined by forward slashes, with the source's own folder tree kept
 * beneath the target. The result message counts only the links stored.
 */
using System;
using System.IO;
using System.Linq;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Chrome.Contract.Constants;
using Linker.Storage.Chrome.Persistence;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// Imports from the browsers and Internet Explorer favourites, as a new document's seeding
    /// starts them (stored in one step below "Import\..."); the previews are tested with 020/022.
    /// </summary>
    [Collection("Engine")]
    public class ImportBrowserTests
    {
        [Fact]
        public void ChromeBookmarksFoundInTheProfileAreStoredBelowImportChrome()
        {
            string strData = ExchangeFixture.NewFolder();
            // The profile folder sits at a fixed path below the data folder, and GetLinkFiles is
            // expected to find the Bookmarks file there.
            string strProfile = Directory.CreateDirectory(Path.Combine(strData, "Google", "Chrome", "User Data", "Default")).FullName;
            // The JSON holds a News folder inside the bookmark bar, one link in Other bookmarks
            // and an empty Mobile folder. The first link's name is HTML-escaped.
            File.WriteAllText(Path.Combine(strProfile, "Bookmarks"),
                "{ \"roots\": { \"bookmark_bar\": { \"children\": [ { \"children\": [ { \"name\": \"Tom &amp; Jerry\", \"type\": \"url\", \"url\": \"https://example.org/tj\" } ]," +
                " \"name\": \"News\", \"type\": \"folder\" } ], \"name\": \"Bookmarks bar\", \"type\": \"folder\" }," +
                " \"other\": { \"children\": [ { \"name\": \"Other\", \"type\": \"url\", \"url\": \"https://example.org/other\" } ], \"name\": \"Other bookmarks\", \"type\": \"folder\" }," +
                " \"synced\": { \"children\": [ ], \"name\": \"Mobile bookmarks\", \"type\": \"folder\" } }, \"version\": 1 }");
            // XDG_DATA_HOME is set only for the search and restored in finally, so other tests
            // keep the zone's environment.
            string strBefore = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string[] astrFiles;
            try
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", strData);
                astrFiles = ChromeStorage.GetLinkFiles(BrowserClass.Chrome).ToArray();
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", strBefore);
            }

            using (LinkerDocument document = ExchangeFixture.NewDocument())
            {
                ImportExtractDirectResult result = EngineZone.Run<ImportExtractDirectResult>(cb =>
                    document.AsyncUpdate.StartImportExtractDirect(astrFiles, null, ImportSource.Chrome, @"Import\Chrome", true, cb));

                // Two links are stored; the empty Mobile folder adds none.
                Assert.Equal("2 links imported", result.Message);
                LinkEx linkStored = ExchangeFixture.Stored(document, "https://example.org/tj");
                // The escaped name is stored decoded.
                Assert.Equal("Tom & Jerry", linkStored.Name);
                // Root folder names are kept below the target, so News lands at
                // Import/Chrome/Bookmarks bar/News.
                Assert.Equal(new[] { "Import/Chrome/Bookmarks bar/News" }, linkStored.Folders);
                Assert.Equal(new[] { "Import/Chrome/Other bookmarks" }, ExchangeFixture.Stored(document, "https://example.org/other").Folders);
            }
        }

        [Fact]
        public void FirefoxPlacesAreStoredBelowImportFirefoxWithTagsAndDescription()
        {
            string strFile = Path.Combine(ExchangeFixture.NewFolder(), "places.sqlite");
            // Pooling is off, so the database file is released when the connection is disposed,
            // before the import opens it.
            using (SqliteConnection connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = strFile, Pooling = false }.ToString()))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    // The places schema is minimal. News (5) sits in the menu folder (2), and
                    // bookmark 6 in News points to place 1. The tag folder reading (7), below tags
                    // (4), holds entry 8 for the same place, which makes reading a tag. Bookmark 9
                    // in the menu points to a place: query, and item 6 carries a description
                    // annotation.
                    command.CommandText =
                        "CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url LONGVARCHAR, title LONGVARCHAR);" +
                        "CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, type INTEGER, fk INTEGER DEFAULT NULL, parent INTEGER, position INTEGER, title LONGVARCHAR, guid TEXT);" +
                        "CREATE TABLE moz_anno_attributes (id INTEGER PRIMARY KEY, name VARCHAR(32) UNIQUE NOT NULL);" +
                        "CREATE TABLE moz_items_annos (id INTEGER PRIMARY KEY, item_id INTEGER NOT NULL, anno_attribute_id INTEGER, content LONGVARCHAR);" +
                        "INSERT INTO moz_places VALUES (1, 'https://example.org/page', 'Page title'), (2, 'place:sort=8', 'Recent');" +
                        "INSERT INTO moz_bookmarks VALUES (1, 2, NULL, 0, 0, '', 'root________'), (2, 2, NULL, 1, 0, 'menu', 'menu________')," +
                        " (4, 2, NULL, 1, 2, 'tags', 'tags________'), (5, 2, NULL, 2, 0, 'News', 'folder000001'), (6, 1, 1, 5, 0, 'Example page', 'bookmark0001')," +
                        " (7, 2, NULL, 4, 0, 'reading', 'tag000000001'), (8, 1, 1, 7, 0, NULL, 'tagentry0001'), (9, 1, 2, 2, 1, 'Recent', 'bookmark0002');" +
                        "INSERT INTO moz_anno_attributes VALUES (1, 'bookmarkProperties/description');" +
                        "INSERT INTO moz_items_annos VALUES (1, 6, 1, 'About the example');";
                    command.ExecuteNonQuery();
                }
            }

            // The document holds the tag reading, so it can attach to the imported link.
            using (LinkerDocument document = ExchangeFixture.NewDocument("reading"))
            {
                ImportExtractDirectResult result = EngineZone.Run<ImportExtractDirectResult>(cb =>
                    document.AsyncUpdate.StartImportExtractDirect(new[] { strFile }, null, ImportSource.Firefox, @"Import\Firefox", true, cb));

                // The place: query is no web address and is left out.
                Assert.Equal("1 links imported", result.Message);
                LinkEx link = ExchangeFixture.Stored(document, "https://example.org/page");
                // The menu folder's title is kept in the path, and the tag entry gives a tag
                // rather than a folder.
                Assert.Equal(("Example page", "Import/Firefox/menu/News", "reading"), (link.Name, link.Folders.Single(), link.Tags.Single()));
                // The description annotation becomes the page description.
                Assert.Equal("About the example", link.MetaData.GetValue(MetaID.PageDescription, string.Empty));
            }
        }

        [Fact]
        public void FavouritesFolderOfShortcutsIsStoredBelowImportFavourites()
        {
            string strFavourites = ExchangeFixture.NewFolder();
            // This is a plain shortcut at the favourites root; the link name comes from the file
            // name without .url.
            File.WriteAllText(Path.Combine(strFavourites, "Home page.url"), "[InternetShortcut]\r\nURL=https://example.com/\r\n");
            // This shortcut sits in a Links subfolder and has a [DEFAULT] section before
            // [InternetShortcut].
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(strFavourites, "Links")).FullName, "Docs.url"),
                "[DEFAULT]\r\nBASEURL=https://example.com/docs\r\n[InternetShortcut]\r\nURL=https://example.com/docs\r\nIconIndex=0\r\n");

            using (LinkerDocument document = ExchangeFixture.NewDocument())
            {
                ImportExtractDirectResult result = EngineZone.Run<ImportExtractDirectResult>(cb =>
                    document.AsyncUpdate.StartImportExtractDirect(new[] { strFavourites }, null, ImportSource.Favorites, @"Import\Favorites", true, cb));

                Assert.Equal("2 links imported", result.Message);
                // Links at the root of the favourites folder are stored in the target folder
                // itself.
                Assert.Equal(("Home page", "Import/Favorites"), (ExchangeFixture.Stored(document, "https://example.com/").Name, ExchangeFixture.Stored(document, "https://example.com/").Folders.Single()));
                // Subfolders keep their names below the target.
                Assert.Equal(("Docs", "Import/Favorites/Links"), (ExchangeFixture.Stored(document, "https://example.com/docs").Name, ExchangeFixture.Stored(document, "https://example.com/docs").Folders.Single()));
            }
        }
    }
}
