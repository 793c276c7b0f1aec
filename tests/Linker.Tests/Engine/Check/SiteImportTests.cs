using System;
using System.Linq;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.AsyncOperation.OnlineAquisition;
using Linker.Engine.Document;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Collections;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The site import as the Import Site window joins the engine: the start page fetched, its
    /// links extracted, those on the site's host imported into the folder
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
                Uri uriStart = new Uri(_site.Root + "/site/index.html");
                ResultFetchTextBuffer page = Assert.IsType<ResultFetchTextBuffer>(CheckEngine.Fetch(act => manager.FetchPage(uriStart.AbsoluteUri, act)));
                ImportExtractResult extract = EngineZone.Run<ImportExtractResult>(cb => AsyncExchangeShared.StartImportExtract(new[] { page.ResponseURL }, page.TextBuffer.ToString(), ImportSource.WebPage, cb));

                LinkExCollection linksSite = new LinkExCollection();
                foreach (LinkEx link in extract.Links.Where(l => new Uri(l.PageURL).Host == uriStart.Host))
                    linksSite[link.PageURL].Name = link.Name;
                EngineZone.Run<ImportUpdateResult>(cb => doc.AsyncUpdate.StartImportUpdate(new ReadOnlySet<LinkEx>(linksSite, true), "Site", string.Empty, cb));

                Assert.Equal("Page A", doc.OpenLinkStorage().OpenLink(_site.Root + "/site/a.html")?.Page.Name);
                Assert.Equal("Page B", doc.OpenLinkStorage().OpenLink(_site.Root + "/site/b.html")?.Page.Name);
                Assert.Null(doc.OpenLinkStorage().OpenLink("http://other.invalid/x.html"));
            }
        }
    }
}
