/*
 * Runs the import jobs on files built in temp folders. StartImportExtract previews links without a
 * document. StartImportUpdate stores a chosen set under a target folder with an added tag, and
 * StartImportExtractDirect does both in one step. The asserts expect the reader to be chosen by
 * file extension, each file's links to sit in a folder named after the file unless the format
 * carries its own folders, and empty or missing inputs to add nothing.
 */
using System.IO;
using System.IO.Compression;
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
        /// <summary>
        /// A bookmark file with a News folder holding a tagged link and its DD description, a
        /// top-level link without one, and a folder Later with only a description and no links.
        /// </summary>
        private const string Netscape =
            "<!DOCTYPE NETSCAPE-Bookmark-file-1>\n" +
            "<META HTTP-EQUIV=\"Content-Type\" CONTENT=\"text/html; charset=UTF-8\">\n" +
            "<TITLE>Bookmarks</TITLE>\n<H1>Bookmarks</H1>\n<DL><p>\n" +
            "    <DT><H3>News</H3>\n    <DL><p>\n" +
            "        <DT><A HREF=\"https://example.org/a\" TAGS=\"red,blue\">Example A</A>\n" +
            "        <DD>About A\n" +
            "    </DL><p>\n" +
            "    <DT><A HREF=\"https://example.net/\">Net</A>\n" +
            "    <DT><H3>Later</H3>\n    <DD>About the folder\n" +
            "</DL><p>\n";

        /// <summary>
        /// The preview job needs no document, so the files are read without storing anything.
        /// </summary>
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

            // The empty folder Later gives no link, so two links remain.
            Assert.Equal(2, links.Count);
            LinkEx linkA = links["https://example.org/a"];
            Assert.Equal("Example A", linkA.Name);
            Assert.Equal(new[] { "News" }, linkA.Folders);
            // The tag list red,blue comes back as blue, red.
            Assert.Equal(new[] { "blue", "red" }, linkA.Tags);
            Assert.Equal("About A", linkA.MetaData.GetValue(MetaID.PageDescription, string.Empty));
            Assert.False(links["https://example.net/"].HasFolders);
            // Net has no DD line, so its description is empty.
            Assert.Equal(string.Empty, links["https://example.net/"].MetaData.GetValue(MetaID.PageDescription, string.Empty));

            // The document already has red, blue and new, the tags the import attaches.
            using (LinkerDocument document = ExchangeFixture.NewDocument("red", "blue", "new"))
            {
                // The target folder Imported is put in front of each link's folder, and #new adds
                // the tag new to every link.
                ImportUpdateResult result = EngineZone.Run<ImportUpdateResult>(cb =>
                    document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), "Imported", "#new", cb));

                Assert.Equal("2 links imported", result.Message);
                LinkEx storedA = ExchangeFixture.Stored(document, "https://example.org/a");
                Assert.Equal("Example A", storedA.Name);
                Assert.Equal(new[] { "Imported/News" }, storedA.Folders);
                // Stored tag order is not asserted, so the tags are sorted first.
                Assert.Equal(new[] { "blue", "new", "red" }, storedA.Tags.OrderBy(t => t));
                // A link with no folder goes straight into the target.
                Assert.Equal(new[] { "Imported" }, ExchangeFixture.Stored(document, "https://example.net/").Folders);
            }
        }

        [Fact]
        public void FilesOfEachKindArePreviewedByTheirExtension()
        {
            string strFolder = ExchangeFixture.NewFolder();
            // Six files with one link each, one per reader: an HTML page, a shortcut, an .lmd
            // list, exchange XML, plain text and one-line HTML.
            File.WriteAllText(Path.Combine(strFolder, "page.htm"), "<html>\n<body><p><a href=\"https://example.com/page\">A page</a></p></body></html>\n");
            File.WriteAllText(Path.Combine(strFolder, "Fav site.url"), "[InternetShortcut]\r\nURL=https://example.com/fav\r\n");
            File.WriteAllText(Path.Combine(strFolder, "list.lmd"),
                "<?xml version=\"1.0\"?>\n<linkman>\n <node type=\"folder\">\n  <tit>Work</tit>\n" +
                "  <node type=\"link\">\n   <tit>Linkman link</tit>\n   <url>https://example.com/lmd</url>\n   <des>Described</des>\n  </node>\n </node>\n</linkman>\n");
            File.WriteAllText(Path.Combine(strFolder, "exchange.xml"),
                "<LinkerDataExchange>\n <Folder Name=\"Work\">\n  <Link Name=\"Xml link\" URL=\"https://example.com/xml\">\n" +
                "   <Tags>red,blue</Tags>\n   <PageRating>4</PageRating>\n  </Link>\n </Folder>\n</LinkerDataExchange>\n");
            File.WriteAllText(Path.Combine(strFolder, "notes.txt"), "Read https://example.com/text today.\n");
            File.WriteAllText(Path.Combine(strFolder, "one line.html"), "<html><body><a href=\"https://example.com/minified\">Minified</a></body></html>");

            LinkExCollection links = Extract(ImportSource.File, Directory.GetFiles(strFolder)).Links;

            Assert.Equal(6, links.Count);
            // A link found in an HTML page takes its anchor text as the name and goes in a folder
            // named after the file.
            Assert.Equal(("A page", "page.htm"), (links["https://example.com/page"].Name, links["https://example.com/page"].Folders.Single()));
            Assert.Equal("Fav site", links["https://example.com/fav"].Name);
            // A shortcut gives its file name as the link name and adds no folder.
            Assert.False(links["https://example.com/fav"].HasFolders);
            LinkEx linkLmd = links["https://example.com/lmd"];
            // The .lmd list's tit, url and des elements map to name, address and description,
            // inside its folder node.
            Assert.Equal(("Linkman link", "Work", "Described"), (linkLmd.Name, linkLmd.Folders.Single(), linkLmd.MetaData.GetValue(MetaID.PageDescription, string.Empty)));
            LinkEx linkXml = links["https://example.com/xml"];
            // The XML's Folder element and PageRating child are kept, and the rating reads back as
            // the number 4.
            Assert.Equal(("Xml link", "Work", 4), (linkXml.Name, linkXml.Folders.Single(), linkXml.MetaData.GetValue(MetaID.PageRating, 0)));
            Assert.Equal(new[] { "blue", "red" }, linkXml.Tags);
            // An address found in plain text goes in a folder named after the text file.
            Assert.Equal("notes.txt", links["https://example.com/text"].Folders.Single());
            // HTML with no line breaks is read as well.
            Assert.Equal("Minified", links["https://example.com/minified"].Name);
        }

        [Fact]
        public void ZipAndFolderTreeAreStoredInOneStepBelowTheTarget()
        {
            string strFolder = ExchangeFixture.NewFolder();
            string strZip = Path.Combine(strFolder, "links.zip");
            // The zip holds a shortcut in a sub folder and a text file at its root, both written
            // with bare \n line endings.
            using (ZipArchive zip = ZipFile.Open(strZip, ZipArchiveMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(zip.CreateEntry("sub/zipped.url").Open()))
                    sw.Write("[InternetShortcut]\nURL=https://example.com/zipped\n");
                using (StreamWriter sw = new StreamWriter(zip.CreateEntry("top.txt").Open()))
                    sw.Write("https://example.com/ziptext\n");
            }
            // Parent.Parent climbs from tree/Top/Deeper back to tree, the folder imported below.
            string strTree = Directory.CreateDirectory(Path.Combine(strFolder, "tree", "Top", "Deeper")).Parent.Parent.FullName;
            File.WriteAllText(Path.Combine(strTree, "root.url"), "[InternetShortcut]\nURL=https://example.com/root\n");
            File.WriteAllText(Path.Combine(strTree, "Top", "Deeper", "deep.url"), "[InternetShortcut]\nURL=https://example.com/deep\n");

            // The preview puts the zip's name and the entry's folder in the path.
            Assert.Equal(Path.Combine("links.zip", "sub"), Extract(ImportSource.File, strZip).Links["https://example.com/zipped"].Folders.Single());
            using (LinkerDocument document = ExchangeFixture.NewDocument())
            {
                ImportExtractDirectResult result = EngineZone.Run<ImportExtractDirectResult>(cb =>
                    document.AsyncUpdate.StartImportExtractDirect(new[] { strZip }, null, ImportSource.File, "Zip", true, cb));
                Assert.Equal("2 links imported", result.Message);
                // The folder tree is imported with the Directory source under the target Tree.
                EngineZone.Run<ImportExtractDirectResult>(cb =>
                    document.AsyncUpdate.StartImportExtractDirect(new[] { strTree }, null, ImportSource.Directory, "Tree", true, cb));

                Assert.Equal(new[] { "Zip/links.zip/sub" }, ExchangeFixture.Stored(document, "https://example.com/zipped").Folders);
                // The text file at the zip root goes in a folder named after it, with no zip name
                // in front.
                Assert.Equal(new[] { "Zip/top.txt" }, ExchangeFixture.Stored(document, "https://example.com/ziptext").Folders);
                // Files at the top of the tree go into the target itself, and the folder name tree
                // is not kept.
                Assert.Equal(new[] { "Tree" }, ExchangeFixture.Stored(document, "https://example.com/root").Folders);
                Assert.Equal(new[] { "Tree/Top/Deeper" }, ExchangeFixture.Stored(document, "https://example.com/deep").Folders);
            }
        }

        [Fact]
        public void UnknownExtensionIsReadAsTextAndEmptyOrMissingFilesGiveNoLinks()
        {
            string strFolder = ExchangeFixture.NewFolder();
            string strUnknown = Path.Combine(strFolder, "data.xyz");
            File.WriteAllText(strUnknown, "https://example.com/unknown\n");
            string strEmpty = Path.Combine(strFolder, "empty.html");
            File.WriteAllText(strEmpty, string.Empty);

            // An unknown extension, an empty HTML file and a path that does not exist are
            // previewed together.
            LinkExCollection links = Extract(ImportSource.File, strUnknown, strEmpty, Path.Combine(strFolder, "missing.url")).Links;

            // Only the unknown file, read as text, gives a link; the empty and missing files add
            // none without failing the job.
            Assert.Equal("data.xyz", Assert.Single(links).Folders.Single());
        }
    }
}
