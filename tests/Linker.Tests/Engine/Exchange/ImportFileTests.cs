using System.IO;
using System.Linq;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Collections;
using Xunit;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// The import dialogs' jobs on files: a preview (StartImportExtract), then storing the checked
    /// links (StartImportUpdate) or both in one step (StartImportExtractDirect).
    /// </summary>
    [Collection("Engine")]
    public class ImportFileTests
    {
        private const string Netscape =
            "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n" +
            "<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">\n" +
            "<TITLE>Bookmarks</TITLE>\n<H1>Bookmarks</H1>\n<DL><p>\n" +
            "    <DT><H3>News</H3>\n    <DL><p>\n" +
            "        <DT><A HREF=\"https://example.org/a\" TAGS=\"red,blue\">Example A</A>\n" +
            "        <DD>About A\n" +
            "    </DL><p>\n" +
            "    <DT><A HREF=\"https://example.net/\">Net</A>\n" +
            "</DL><p>\n";

        private static ImportExtractResult Extract(ImportSource importSource, params string[] astrPaths)
        {
            return EngineZone.Run<ImportExtractResult>(cb => AsyncExchangeShared.StartImportExtract(astrPaths, null, importSource, cb));
        }

        [Fact]
        public void NetscapeBookmarksPreviewThenStoreInFolderWithTags()
        {
            string strFile = Path.Combine(ExchangeFixture.NewFolder(), "bookmarks.html");
            File.WriteAllText(strFile, Netscape);

            LinkExCollection links = Extract(ImportSource.File, strFile).Links;

            Assert.Equal(2, links.Count);
            LinkEx linkA = links["https://example.org/a"];
            Assert.Equal("Example A", linkA.Name);
            Assert.Equal(new[] { "News" }, linkA.Folders);
            Assert.Equal(new[] { "blue", "red" }, linkA.Tags);
            Assert.Equal("About A", linkA.MetaData.GetValue(MetaID.PageDescription, string.Empty));
            Assert.False(links["https://example.net/"].HasFolders);

            using (LinkerDocument document = ExchangeFixture.NewDocument("red", "blue", "new"))
            {
                ImportUpdateResult result = EngineZone.Run<ImportUpdateResult>(cb =>
                    document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), "Imported", "#new", cb));

                Assert.Equal("2 links imported", result.Message);
                LinkEx storedA = ExchangeFixture.Stored(document, "https://example.org/a");
                Assert.Equal("Example A", storedA.Name);
                Assert.Equal(new[] { "Imported/News" }, storedA.Folders);
                Assert.Equal(new[] { "blue", "new", "red" }, storedA.Tags.OrderBy(t => t));
                Assert.Equal(new[] { "Imported" }, ExchangeFixture.Stored(document, "https://example.net/").Folders);
            }
        }
    }
}
