/*
 * Checks text imports end to end through EngineZone.Run, which waits for each callback-driven job
 * and hands back its result. The first test passes HTML straight to StartImportExtract with the
 * page address as the source. It checks that relative hrefs resolve against that page and that the
 * mailto anchor yields no link. The second test runs several import jobs, one after another, into
 * the "Pasted" folder of one document. It then reads the stored links back through
 * ExchangeFixture.Stored to check their names, folders and tags.
 */
using System.IO;
using System.Linq;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.Actions.Exchange.Import.Interactive;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Constant;
using Linker.Engine.Exchange.Model;
using WelmeLio.ApplicationCore.WPF.Windows;
using Xunit;

namespace Linker.Tests.Engine.Exchange
{
    /// <summary>
    /// Imports of text: a fetched page's HTML for the import dialog, and the jobs that paste and
    /// drag-and-drop start through InteractiveExchange (native block, dropped file, dragged URL,
    /// clipboard HTML, plain text).
    /// </summary>
    [Collection("Engine")]
    public class ImportTextTests
    {
        [Fact]
        public void FetchedPageHtmlIsPreviewedWithLinksResolvedAgainstThePage()
        {
            // Three anchors: one relative, one absolute on another host and one mailto. Only the
            // first two are expected back, so an anchor with a non-web scheme gives no link.
            const string Html = "<html><body>\n<a href=\"other.html\">Other</a> <a href=\"https://example.net/\">Net</a>\n" +
                                "<a href=\"mailto:someone@example.com\">Mail</a></body></html>";

            LinkExCollection links = EngineZone.Run<ImportExtractResult>(cb =>
                AsyncExchangeShared.StartImportExtract(new[] { "https://example.com/dir/page.html" }, Html, ImportSource.WebPage, cb)).Links;

            Assert.Equal(new[] { "https://example.com/dir/other.html", "https://example.net/" }, links.Select(l => l.PageURL).OrderBy(u => u));
            Assert.Equal("Other", links["https://example.com/dir/other.html"].Name);
            // The extracted link is filed under one folder named after the source address with its
            // scheme removed.
            Assert.Equal("example.com/dir/page.html", links["https://example.net/"].Folders.Single());
        }

        [Fact]
        public void PastedAndDroppedDataIsStoredInTheTargetFolder()
        {
            // A link with its own name, folder and tag, as another document would hand it over.
            LinkExCollection linksCopied = new LinkExCollection();
            LinkEx linkCopied = linksCopied.Add("https://example.com/copied");
            linkCopied.Name = "Copied";
            linkCopied.Folders.Add("Elsewhere");
            linkCopied.Tags.Add("red");
            // An Internet Shortcut file whose URL= line holds the address. The file name without
            // its extension is expected to become the link name.
            string strDropped = Path.Combine(ExchangeFixture.NewFolder(), "Dropped.url");
            File.WriteAllText(strDropped, "[InternetShortcut]\nURL=https://example.com/dropped\n");

            using (LinkerDocument document = ExchangeFixture.NewDocument("red"))
            {
                // The native block goes through the clipboard as bytes.
                ImportDirectResult resultDirect = EngineZone.Run<ImportDirectResult>(cb =>
                    document.AsyncUpdate.StartImportDirect("Pasted", LinkExCollection.FromBinary(linksCopied.ToBinary()), cb));
                EngineZone.Run<ImportFileSystemResult>(cb => document.AsyncUpdate.StartImportFileSystem("Pasted", strDropped, cb));
                // A dragged URL arrives as one line of text with an empty base address.
                EngineZone.Run<ImportTextResult>(cb => document.AsyncUpdate.StartImportText("Pasted", string.Empty, "https://example.com/dragged", TextDisposition.TextLine, cb));
                // Clipboard HTML: the header gives the page the fragment was copied from.
                var bagClip = Functions.ExtractHTMLExchangeHeaders("Version:0.9\r\nStartHTML:-1\r\nEndHTML:-1\r\nStartFragment:-1\r\nEndFragment:-1\r\n" +
                    "SourceURL:https://example.com/base/page.html\r\n<html><body><!--StartFragment--><p><a href=\"clip.html\">Clip</a></p><!--EndFragment--></body></html>");
                EngineZone.Run<ImportTextResult>(cb => document.AsyncUpdate.StartImportText("Pasted", bagClip["SourceURL"], bagClip["#Content#"], TextDisposition.HTML, cb));
                ImportTextResult resultText = EngineZone.Run<ImportTextResult>(cb =>
                    document.AsyncUpdate.StartImportText("Pasted", string.Empty, "just https://example.com/plain", TextDisposition.Unknown, cb));

                // Only the direct import's message is checked for a count: one link came in the
                // block.
                Assert.Equal("1 links imported", resultDirect.Message);
                LinkEx linkStored = ExchangeFixture.Stored(document, "https://example.com/copied");
                // The pasted link keeps its name and tag, but its own folder "Elsewhere" is
                // replaced by the target folder.
                Assert.Equal(("Copied", "Pasted", "red"), (linkStored.Name, linkStored.Folders.Single(), linkStored.Tags.Single()));
                Assert.Equal(("Dropped", "Pasted"), (ExchangeFixture.Stored(document, "https://example.com/dropped").Name, ExchangeFixture.Stored(document, "https://example.com/dropped").Folders.Single()));
                Assert.Equal("Pasted", ExchangeFixture.Stored(document, "https://example.com/dragged").Folders.Single());
                Assert.Equal(("Clip", "Pasted"), (ExchangeFixture.Stored(document, "https://example.com/base/clip.html").Name, ExchangeFixture.Stored(document, "https://example.com/base/clip.html").Folders.Single()));
                // Text of unknown kind is read as HTML, where a bare address is no link.
                Assert.Equal("0 links imported", resultText.Message);
            }
        }
    }
}
