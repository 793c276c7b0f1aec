/*
 * Checks how location strings become views and how the document's read jobs return links, folders
 * and tags. LocationParser is tested on its own first. Then a new document gets a folder path and
 * a tag through Location, plus three links, folder and tag assignments and one rating. Each read
 * job runs through EngineZone.Run. The local Read helper starts every link fetch from an empty
 * DeltaRecord, so each answer is a full reload rather than a set of changes.
 */
using System.Collections.Generic;
using System.Linq;
using Linker.Engine.Actions.ReadDelta;
using Linker.Engine.Document;
using Linker.Engine.Model;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using Linker.Tests.Engine.Document;
using WelmeLio.Core.Data.Model;
using WelmeLio.Core.Data.Model.Common;
using Xunit;

namespace Linker.Tests.Engine.Navigation
{
    [Collection("Engine")]
    public class NavigationJobTests
    {
        [Fact]
        public void Locations_AreParsedAndViewsReadByFolderTagSearchAndRating_Sorted()
        {
            // Parts are split on '|'. The folder path loses its slashes, "[new]" is normalised to
            // "[New]" and "{CON}" marks a construct. "[Bogus]" and the bare '#' do not appear in
            // the rebuilt locations.
            LocationParser parser = new LocationParser(" /Work/Current/ | #Red | [new] | {CON} | [Bogus] | # ");
            Assert.Equal((ViewType.Folder, "Work/Current", "#Red", "[New]"), (parser.Content, parser.MakeFoldersLocation(), parser.MakeTagsLocation(), parser.MakeOpenTypesLocation()));
            Assert.True(parser.HaveConstruct());
            Assert.Equal(ViewType.Tags, new LocationParser("#Red").Content);
            // The selection path of a default SourceSelection parses as a construct view.
            Assert.Equal(ViewType.Construct, new LocationParser(new SourceSelection().SelectionPath).Content);

            using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
            IWebLynxStorage storage = document.LinkerStorage;
            // a tag named in a location is made with a random WPF colour, which needs WPF: made here as the tag list does
            storage.TagStorage.AddItem(Tag.Create("Red", 1));
            // Building this Location makes the folder path Work/Current, as the folder fetch
            // further down shows. Folders and Tags each hold exactly one entry here, so Single()
            // holds.
            Location location = new Location(storage, "Work/Current|#Red", true);
            Folder current = location.Folders.Single();
            Tag red = location.Tags.Single();
            (string, string)[] links = { ("http://example.com/b", "Bravo news"), ("http://example.com/a", "Alpha"), ("http://example.com/c", "Charlie") };
            foreach ((string strURL, string strName) in links)
                DocumentJobTests.AddLink(document, strURL, strName);
            // Setup: Alpha is in the folder and tagged Red, Bravo news is only in the folder, and
            // Charlie is in neither. Alpha alone gets rating 5.
            long lngA = document.OpenLinkStorage().OpenLink("http://example.com/a").Page.ID;
            storage.LinkFolderStorage.UpdateFolders(lngA, new[] { current.ID }, false);
            storage.LinkFolderStorage.UpdateFolders(document.OpenLinkStorage().OpenLink("http://example.com/b").Page.ID, new[] { current.ID }, false);
            storage.LinkTagStorage.UpdateTags(lngA, new[] { red.ID }, false);
            document.OpenLinkStorage().UpdateLinkPageRating(new LinkURL("http://example.com/a"), 5);

            List<string> Read(SourceSelection selection, SourceFilter filter)
            {
                // A new DeltaRecord has seen nothing, so the reply must be a full Reload. Any
                // other change kind fails the test here.
                FetchDeltaLinksResult result = EngineZone.Run<FetchDeltaLinksResult>(done => document.AsyncRead.StartFetchDeltaLinks(selection, filter, new DeltaRecord(), false, done));
                Assert.Equal(DeltaChange.Reload, result.Change);
                return result.LinksUpdate.Select(o => o.Name).OrderBy(o => o).ToList();
            }
            SourceSelection folder = new SourceSelection(current, "Work/Current");
            Assert.Equal(new[] { "Alpha", "Bravo news" }, Read(folder, null));
            Assert.Equal(new[] { "Alpha" }, Read(new SourceSelection(new[] { red }), null));
            // "NEWS" matches "Bravo news" regardless of case, and the rating range 0 to 5 keeps
            // every link.
            Assert.Equal(new[] { "Bravo news" }, Read(new SourceSelection(OpenType.All), new SourceFilter("NEWS", null, 0, 5, new Tag[0], new Tag[0])));
            // A rating range of 5 to 5 keeps only the rated link inside the folder.
            Assert.Equal(new[] { "Alpha" }, Read(folder, new SourceFilter(null, null, 5, 5, new Tag[0], new Tag[0])));
            // Red in the last tag array drops Alpha, its only tagged link, and leaves the other
            // two.
            Assert.Equal(new[] { "Bravo news", "Charlie" }, Read(new SourceSelection(OpenType.All), new SourceFilter(null, null, 0, 5, new Tag[0], new[] { red })));

            FetchDeltaLinksResult view = EngineZone.Run<FetchDeltaLinksResult>(done => document.AsyncRead.StartFetchDeltaLinks(new SourceSelection(OpenType.Recent), null, new DeltaRecord(), false, done));
            // Links in a view carry their folders, named by full path here.
            Assert.Contains("Work/Current", view.LinksUpdate.Single(o => o.Name == "Alpha").Folders.Select(o => o.Name));

            FetchDeltaFoldersResult folders = EngineZone.Run<FetchDeltaFoldersResult>(done => document.AsyncRead.StartFetchDeltaFolders(new DeltaRecord(), false, done));
            // Folders come back one entry per level, named by leaf: Work and Current.
            Assert.Equal(new[] { "Current", "Work" }, folders.FoldersUpdate.Select(o => o.Name).OrderBy(o => o));
            Assert.Equal("Red", EngineZone.Run<FetchDeltaTagsResult>(done => document.AsyncRead.StartFetchDeltaTags(new DeltaRecord(), false, done)).TagsUpdate.Single().Name);

            // The limit of 2 cuts three links down to two, and the browser ID passed in is echoed
            // in the result. The order asserted below is the order returned, not a sorted one.
            FetchBrowseLinksResult top = EngineZone.Run<FetchBrowseLinksResult>(done => document.AsyncRead.StartFetchBrowseLinks(new SourceSelection(OpenType.All), 2, "firefox", done));
            Assert.Equal("firefox", top.BrowserID);
            Assert.Equal(new[] { "http://example.com/a", "http://example.com/b" }, top.Links.Select(o => o.URL));
        }
    }
}
