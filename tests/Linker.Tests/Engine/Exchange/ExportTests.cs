/*
 * Drives the export job, StartExport, through EngineZone.Run on a document filled by importing
 * three links. With no target, each export comes back as a string; with a target, it goes to a
 * file. The HTML, XML and exchange outputs are then read back by the import jobs, to check that
 * names, folders, tags and notes survive the round trip. Each document is disposed at the end of
 * its using block, and the Engine collection keeps these tests from running alongside the others
 * that share the zone.
 */
using System.IO;
using System.Linq;
using Linker.Engine.Actions.Exchange.Export;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Collections;
using Xunit;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// The export dialog's job (StartExport) on a whole document, a folder and a selection, to a
    /// string as the clipboard takes it and to a file; the exchange file imports back.
    /// </summary>
    [Collection("Engine")]
    public class ExportTests
    {
        /// <summary>
        /// A document holding Alpha (in Work, tagged, with note, description and saved content),
        /// Beta (in Work/Deep) and Gamma (at home).
        /// </summary>
        private static LinkerDocument MakeDocument()
        {
            // The tag red is created first, so the import below can attach it to Alpha.
            LinkerDocument document = ExchangeFixture.NewDocument("red");
            LinkExCollection links = new LinkExCollection();
            LinkEx linkA = links.Add("https://example.com/a");
            linkA.Name = "Alpha";
            linkA.Folders.Add("Work");
            linkA.Tags.Add("red");
            linkA.MetaData.SetValue(MetaID.PageNote, "Note A");
            linkA.MetaData.SetValue(MetaID.PageDescription, "Desc A");
            LinkEx linkB = links.Add("https://example.com/b");
            linkB.Name = "Beta";
            linkB.Folders.Add("Work/Deep");
            links.Add("https://example.com/c").Name = "Gamma";
            // The document is filled through the same import job the dialogs use. An empty target
            // folder keeps each link's own folders, and a null tag adds none.
            EngineZone.Run<ImportUpdateResult>(cb => document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), string.Empty, null, cb));
            // Only Alpha gets saved content, so the Content export below has exactly one page with
            // text.
            document.LinkerStorage.LinkEditStorage.UpdateContent(new LinkURL("https://example.com/a"), "<p>Saved <b>alpha</b> text</p>");
            return document;
        }

        /// <summary>
        /// Every export passes the same three flags, so results differ only by source, selection,
        /// target and format. A null target returns the export in Output.
        /// </summary>
        private static ExportResult Export(LinkerDocument document, ExportSource exportSource, string strSourcePath, string[] astrLinks, string strTarget, ExportFormat exportFormat)
        {
            return EngineZone.Run<ExportResult>(cb => document.AsyncUpdate.StartExport(astrLinks?.Select(u => new LinkURL(u)), exportSource,
                strSourcePath, strTarget, exportFormat, true, true, true, cb));
        }

        [Fact]
        public void WholeDocumentAndFolderExportToStringsInEachFormat()
        {
            using (LinkerDocument document = MakeDocument())
            {
                ExportResult resultHtml = Export(document, ExportSource.Document, null, null, null, ExportFormat.HTML);
                // A whole-document export counts no folders: the three links, including those in
                // Work and Work/Deep, give 0 folders and 3 links.
                Assert.Equal("0 folders and 3 links exported", resultHtml.Message);
                Assert.Contains("<a href=\"https://example.com/a\">Alpha</a>", resultHtml.Output);
                Assert.Contains("<div class=\"linkerdesc\">Desc A</div>", resultHtml.Output);
                Assert.Contains("<div class=\"linkernote\">Note A</div>", resultHtml.Output);
                Assert.Contains("<li>red</li>", resultHtml.Output);

                string strXml = Export(document, ExportSource.Document, null, null, null, ExportFormat.XML).Output;
                Assert.Contains("<Link Name=\"Alpha\" URL=\"https://example.com/a\">", strXml);
                Assert.Contains("<Tags>red</Tags>", strXml);
                Assert.Contains("<PageNote>Note A</PageNote>", strXml);

                // With the Tags source, the path #red names the tag, so only Alpha, tagged red, is
                // exported.
                string strTagged = Export(document, ExportSource.Tags, "#red", null, null, ExportFormat.XML).Output;
                Assert.Contains("https://example.com/a", strTagged);
                Assert.DoesNotContain("https://example.com/b", strTagged);

                string strContent = Export(document, ExportSource.Document, null, null, null, ExportFormat.Content).Output;
                Assert.Contains("Alpha", strContent);
                // The bold tags are stripped first, so the check passes whether or not the export
                // keeps the saved markup. Gamma, stored without saved content, is left out.
                Assert.Contains("alpha", strContent.Replace("<b>", string.Empty).Replace("</b>", string.Empty));
                Assert.DoesNotContain("Gamma", strContent);

                ExportResult resultNetscape = Export(document, ExportSource.Folder, "Work", null, null, ExportFormat.HTMLNetScape);
                // A folder export counts Work and its subfolder Deep as 2 folders, with Alpha and
                // Beta as 2 links. Gamma, at home, is outside it.
                Assert.Equal("2 folders and 2 links exported", resultNetscape.Message);
                Assert.StartsWith("<!DOCTYPE NETSCAPE-Bookmark-file-1>", resultNetscape.Output);
                Assert.Contains("<DT><A HREF=\"https://example.com/a\" TAGS=\"red\">Alpha</a>", resultNetscape.Output);
                // Folders nest in order, so Work's heading comes before Deep's.
                Assert.True(resultNetscape.Output.IndexOf("<H3>Work</H3>") < resultNetscape.Output.IndexOf("<H3>Deep</H3>"));
                Assert.DoesNotContain("Gamma", resultNetscape.Output);

                // The bookmark file reads back with its folders and tags.
                string strFile = Path.Combine(ExchangeFixture.NewFolder(), "work.html");
                File.WriteAllText(strFile, resultNetscape.Output);
                // The written bookmark file is read back by the import preview, with no document
                // involved.
                LinkExCollection links = EngineZone.Run<ImportExtractResult>(cb =>
                    AsyncExchangeShared.StartImportExtract(new[] { strFile }, null, ImportSource.File, cb)).Links;
                Assert.Equal(("Alpha", "Work", "red"), (links["https://example.com/a"].Name, links["https://example.com/a"].Folders.Single(), links["https://example.com/a"].Tags.Single()));
                // Folders from the bookmark file read back joined with a forward slash.
                Assert.Equal("Work/Deep", links["https://example.com/b"].Folders.Single());

                // So does the XML of a folder, its folders nested.
                File.WriteAllText(strFile = Path.ChangeExtension(strFile, ".xml"), Export(document, ExportSource.Folder, "Work", null, null, ExportFormat.XML).Output);
                links = EngineZone.Run<ImportExtractResult>(cb => AsyncExchangeShared.StartImportExtract(new[] { strFile }, null, ImportSource.File, cb)).Links;
                Assert.Equal(("Alpha", "Work", "red"), (links["https://example.com/a"].Name, links["https://example.com/a"].Folders.Single(), links["https://example.com/a"].Tags.Single()));
                // The XML reads back with the platform's path separator, unlike the bookmark
                // file's forward slash.
                Assert.Equal(Path.Combine("Work", "Deep"), links["https://example.com/b"].Folders.Single());
            }
        }

        [Fact]
        public void SelectionExportedToExchangeFileImportsBackToTheSameLinks()
        {
            // The exchange file lives in its own temp folder, so it outlives the document disposed
            // below.
            string strFile = Path.Combine(ExchangeFixture.NewFolder(), "selection.lnkxch");
            using (LinkerDocument document = MakeDocument())
            {
                // The Selection source takes the listed addresses instead of a folder path. The
                // target file makes the job write there.
                ExportResult result = Export(document, ExportSource.Selection, null, new[] { "https://example.com/a", "https://example.com/b", "https://example.com/c" }, strFile, ExportFormat.Linker);
                Assert.Equal("0 folders and 3 links exported", result.Message);
                // With a target file, no text comes back, yet the message still counts the links.
                Assert.True(string.IsNullOrEmpty(result.Output));
            }

            // As the exchange import dialog opens a file given on the command line.
            LinkExCollection links = EngineZone.Run<ImportExtractResult>(cb =>
                AsyncExchangeShared.StartImportExtract(new[] { strFile }, null, ImportSource.File, cb)).Links;
            // The preview holds all three links before anything is stored.
            Assert.Equal(3, links.Count);
            using (LinkerDocument document = ExchangeFixture.NewDocument("red"))
            {
                // The new document already holds red, so the imported tag can attach.
                EngineZone.Run<ImportUpdateResult>(cb => document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), string.Empty, null, cb));

                LinkEx linkA = ExchangeFixture.Stored(document, "https://example.com/a");
                // Name, folder, tag, note and description all survive the exchange file.
                Assert.Equal(("Alpha", "Work", "red", "Note A"), (linkA.Name, linkA.Folders.Single(), linkA.Tags.Single(), linkA.MetaData.GetValue(MetaID.PageNote, string.Empty)));
                Assert.Equal("Desc A", linkA.MetaData.GetValue(MetaID.PageDescription, string.Empty));
                LinkEx linkB = ExchangeFixture.Stored(document, "https://example.com/b");
                Assert.Equal(("Beta", "Work/Deep"), (linkB.Name, linkB.Folders.Single()));
                // Gamma comes back with no folder, as it was stored at home.
                Assert.Equal(("Gamma", 0), (ExchangeFixture.Stored(document, "https://example.com/c").Name, ExchangeFixture.Stored(document, "https://example.com/c").Folders.Count));

                // Importing again updates the links: the note is appended to.
                EngineZone.Run<ImportUpdateResult>(cb => document.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(links, true), string.Empty, null, cb));
                // A second import keeps the stored note and appends the imported one after a blank
                // line, so the same note appears twice.
                Assert.Equal("Note A\n\nNote A", ExchangeFixture.Stored(document, "https://example.com/a").MetaData.GetValue(MetaID.PageNote, string.Empty));
            }
        }
    }
}
