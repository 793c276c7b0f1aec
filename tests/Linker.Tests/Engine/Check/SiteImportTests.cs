/*
 * Runs a SiteScanner over the linked pages under /site of CheckSite, then hands the pages it found
 * to the document's import. The test joins these two separate jobs itself. Fetch blocks until the
 * scan's callback delivers its tracker, so the report is complete before it is read. The second
 * test shows the page limit of LinkScanParams cutting the scan short.
 */
using System;
using System.Linq;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.OnlineAquisition;
using Linker.Engine.AsyncOperation.SiteScan;
using Linker.Engine.AsyncOperation.SiteScan.Extras;
using Linker.Engine.Document;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Collections;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The site import as the Import Site window joins the engine: the site scanned from its start
    /// page, the pages found handed to the import into the folder
    /// </summary>
    [Collection("Engine")]
    public class SiteImportTests : IClassFixture<CheckSite>
    {
        private readonly CheckSite _site;

        public SiteImportTests(CheckSite site)
        {
            _site = site;
        }

        [Fact]
        public void SiteImport_PagesOfTheSite_AreImportedAsLinks()
        {
            using (AquisitionManager manager = new AquisitionManager())
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                // 20 is the page limit, and the five pages under /site stay below it.
                SiteScanner scanner = new SiteScanner(new LinkScanParams(_site.Root + "/site/index.html", 20));
                int iUpdates = 0;
                // Counts PageUpdate events; the assertion below expects one per listed page, five
                // in all.
                scanner.PageUpdate += (sender, e) => iUpdates++;
                // The tracker's Result is the scanner itself.
                Assert.Same(scanner, CheckEngine.Fetch(act => scanner.StartScan(manager, act)));

                // Removing Root and sorting makes the comparison independent of port and scan
                // order. The off-site link is missing from the list, while gone.html is listed as
                // Missing.
                string[] astrPages = scanner.Report.Pages.Select(page => page.URL.Substring(_site.Root.Length) + " " + page.PageStatus).OrderBy(s => s).ToArray();
                Assert.Equal(new[] { "/site/a.html Exiting", "/site/b.html Exiting", "/site/c.html Exiting", "/site/gone.html Missing", "/site/index.html Exiting" }, astrPages);
                Assert.Equal(5, iUpdates);

                LinkExCollection linksSite = new LinkExCollection();
                // Only pages with status Exiting are handed on. Their names are the anchor texts
                // of the links that led to them ("Page A"), not their titles ("A").
                foreach (SitePage page in scanner.Report.Pages.Where(page => page.PageStatus == SitePage.Status.Exiting))
                    linksSite[page.URL].Name = page.Name;
                // EngineZone.Run waits for the import callback, so the assertions below see the
                // imported links.
                EngineZone.Run<ImportUpdateResult>(cb => doc.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(linksSite, true), "Site", string.Empty, cb));

                Assert.Equal("Page A", doc.OpenLinkStorage().OpenLink(_site.Root + "/site/a.html")?.Page.Name);
                Assert.Equal("Page B", doc.OpenLinkStorage().OpenLink(_site.Root + "/site/b.html")?.Page.Name);
                Assert.Equal("Page C", doc.OpenLinkStorage().OpenLink(_site.Root + "/site/c.html")?.Page.Name);
                // Neither the missing page nor the off-site address becomes a link.
                Assert.Null(doc.OpenLinkStorage().OpenLink(_site.Root + "/site/gone.html"));
                Assert.Null(doc.OpenLinkStorage().OpenLink("http://other.invalid/x.html"));
            }
        }

        [Fact]
        public void SiteScan_PageLimit_StopsFollowingLinks()
        {
            using (AquisitionManager manager = new AquisitionManager())
            {
                // A limit of 1 keeps only the start page, so its links are never followed.
                SiteScanner scanner = new SiteScanner(new LinkScanParams(_site.Root + "/site/index.html", 1));
                CheckEngine.Fetch(act => scanner.StartScan(manager, act));

                Assert.Equal(new[] { _site.Root + "/site/index.html" }, scanner.Report.Pages.Select(page => page.URL));
            }
        }
    }
}
