/*
 * Checks that a Bookmarks file placed in a profile under a temporary XDG_DATA_HOME is found by
 * ChromeStorage.GetLinkFiles, opened, and read into the BookmarkStore model. It also checks that
 * BrowserClass.Edge is reported absent when only this profile exists. The environment variable is
 * shared by the whole process, so the test saves it and puts it back afterwards.
 */
using System;
using System.IO;
using System.Linq;
using Linker.Storage.Chrome.Contract.Constants;
using Linker.Storage.Chrome.Contract.Model;
using Linker.Storage.Chrome.Persistence;
using Xunit;

namespace Linker.Tests.Chrome
{
    public class ChromeStorageTests
    {
        /// <summary>
        /// One folder, News, sits under bookmark_bar and holds one url entry. The dates are JSON
        /// strings but are asserted as longs, and the url entry has no date_modified key, which the
        /// test expects to read as null.
        /// </summary>
        private const string BookmarksFile = @"{
 ""checksum"": ""7b1f"",
 ""roots"": {
  ""bookmark_bar"": { ""children"": [ {
     ""children"": [ { ""date_added"": ""13244233436520764"", ""date_last_used"": ""0"", ""guid"": ""0a"", ""id"": ""3"",
        ""meta_info"": { ""power_bookmark_meta"": """" }, ""name"": ""Example"", ""type"": ""url"", ""url"": ""https://example.org/"" } ],
     ""date_added"": ""13244233400000000"", ""date_modified"": ""13244233436520764"", ""guid"": ""0b"", ""id"": ""2"", ""name"": ""News"", ""type"": ""folder"" } ],
   ""date_added"": ""13244233300000000"", ""date_modified"": ""0"", ""guid"": ""0c"", ""id"": ""1"", ""name"": ""Bookmarks bar"", ""type"": ""folder"" },
  ""other"": { ""children"": [ ], ""id"": ""4"", ""name"": ""Other bookmarks"", ""type"": ""folder"" },
  ""synced"": { ""children"": [ ], ""id"": ""5"", ""name"": ""Mobile bookmarks"", ""type"": ""folder"" },
  ""trash"": { ""children"": [ ], ""id"": ""6"", ""name"": ""Trash"", ""type"": ""folder"" }
 },
 ""sync_metadata"": ""AAAA"",
 ""version"": 1
}";

        [Fact]
        public void BookmarksFileIsFoundAndReadIntoTheModel()
        {
            string local = Directory.CreateTempSubdirectory("linker-chrome-").FullName;
            // Saved so the finally block can restore it for other tests running in the same
            // process.
            string before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            try
            {
                string profile = Directory.CreateDirectory(Path.Combine(local, "Google", "Chrome", "User Data", "Default")).FullName;
                File.WriteAllText(Path.Combine(profile, "Bookmarks"), BookmarksFile);
                // A backup copy sits next to the real file; Assert.Single below expects only one
                // file to be returned.
                File.WriteAllText(Path.Combine(profile, "Bookmarks.bak"), BookmarksFile);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", local);

                string file = Assert.Single(ChromeStorage.GetLinkFiles(BrowserClass.Chrome));
                ChromeStorage storage = ChromeStorage.Open(file);
                BookmarkStore store = storage.Links;

                Assert.Equal(1, store.version);
                Bookmark folder = Assert.Single(store.roots.bookmark_bar.children);
                Assert.Equal(("folder", "News", 13244233400000000L), (folder.type, folder.name, folder.date_added.Value));
                Bookmark link = Assert.Single(folder.children);
                Assert.Equal(("url", "Example", "https://example.org/"), (link.type, link.name, link.url));
                Assert.Equal(13244233436520764L, link.date_added);
                Assert.Null(link.date_modified);
                Assert.Equal("Mobile bookmarks", store.roots.synced.name);
                // Disposed inside the try so it happens before the finally block deletes the
                // directory.
                storage.Dispose();
                Assert.False(ChromeStorage.HaveChrome(BrowserClass.Edge));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
                // The recursive delete removes the whole profile tree made above.
                Directory.Delete(local, true);
            }
        }
    }
}
