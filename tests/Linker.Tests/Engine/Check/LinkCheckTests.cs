/*
 * Exercises a manual page check against CheckSite and reads back what storage holds afterwards.
 * For a good page it checks the online states of page and site, title and description, icon path,
 * final path after redirects, meta values and cleaned content. For failing pages it checks the
 * states stored for 404, 403, 500, a refused connection and a stalled answer. Every test goes
 * through Check, which starts services, asks LinkCheckManager for the page and polls until a check
 * date is stored. The tests treat that date as the sign that the check is finished.
 */
using System.Linq;
using Linker.Engine.Document;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The document's LinkCheckManager checks pages of the local site and the update stores what
    /// it found
    /// </summary>
    [Collection("Engine")]
    public class LinkCheckTests : IClassFixture<CheckSite>
    {
        private readonly CheckSite _site;

        public LinkCheckTests(CheckSite site)
        {
            _site = site;
        }

        /// <summary>
        /// Checks the address by hand, as the link list does, and waits for the stored result
        /// </summary>
        private static LinkEdit Check(LinkerDocument doc, string strURL, int iTimeoutMs = 15000)
        {
            doc.StartServices(false);
            doc.LinkCheckManager.CheckPage(strURL, true, true);
            // OpenLink can give null before the check saves the link, which is why the condition
            // uses null-conditionals.
            return CheckEngine.WaitFor(() => doc.LinkerStorage.LinkEditStorage.OpenLink(strURL), link => link?.PageOnline?.DateLastCheck != null, iTimeoutMs);
        }

        [Fact]
        public void CheckPage_StoresOnlineWithTitleDescriptionIconAndMeta()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                string strURL = _site.Root + "/page.html";
                LinkEdit link = Check(doc, strURL);

                // A tuple compares both states in one assertion, so a failure shows both of them.
                Assert.Equal((OnlineState.Online, OnlineState.Online), (link.PageOnline.OnlineStatus, link.SiteOnline.OnlineStatus));
                // The two spaces in the served title are stored as one.
                Assert.Equal(("Test Page", "A page to check"), (link.PageOnline.Name, link.PageOnline.Description));
                // The same name and description are also stored on the link's own Page record.
                Assert.Equal(("Test Page", "A page to check"), (link.Page.Name, link.Page.Description));
                Assert.Equal(_site.Root + "/icon.png", link.SiteOnline.IconPath);
                // Path holds only the path part of the address.
                Assert.Equal("/page.html", link.PageOnline.Path);

                // The canonical link and the RSS alternate link are stored as meta entries keyed
                // "Original" and "Rss", with their hrefs resolved against Root.
                var meta = doc.LinkerStorage.LinkEditStorage.FetchMeta(link).ToDictionary(m => m.MetaID, m => m.Value);
                Assert.Equal(_site.Root + "/canonical.html", meta["Original"]);
                Assert.Equal(_site.Root + "/feed.xml", meta["Rss"]);
                // Content is polled on its own instead of being read once with the rest.
                string strContent = CheckEngine.WaitFor(() => doc.LinkerStorage.LinkEditStorage.FetchContent(link)?.ContentHTML, s => s != null);
                Assert.Contains("Some text of the page", strContent);
                Assert.DoesNotContain("<script", strContent);
            }
        }

        [Fact]
        public void CheckPage_RedirectChain_KeepsFinalAddress()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                LinkEdit link = Check(doc, _site.Root + "/redirect1");

                Assert.Equal(OnlineState.Online, link.PageOnline.OnlineStatus);
                // After /redirect1, /redirect2 and /page.html, the stored path is that of the last
                // page, while the link is still found under /redirect1.
                Assert.Equal("/page.html", link.PageOnline.Path);
                Assert.Equal("Test Page", link.PageOnline.Name);
            }
        }

        [Fact]
        public void CheckPage_FailedAnswers_StoreTheirStates()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                LinkEdit linkMissing = Check(doc, _site.Root + "/missing");
                LinkEdit linkForbidden = Check(doc, _site.Root + "/forbidden");
                LinkEdit linkError = Check(doc, _site.Root + "/error");
                LinkEdit linkClosed = Check(doc, CheckSite.ClosedPort());

                // An HTTP error answer leaves the site Online and the page Offline; only the
                // refused connection marks the site Offline as well.
                Assert.Equal((OnlineState.Online, OnlineState.Offline), (linkMissing.SiteOnline.OnlineStatus, linkMissing.PageOnline.OnlineStatus));
                Assert.Equal((OnlineState.Online, OnlineState.Offline), (linkForbidden.SiteOnline.OnlineStatus, linkForbidden.PageOnline.OnlineStatus));
                Assert.Equal((OnlineState.Online, OnlineState.Offline), (linkError.SiteOnline.OnlineStatus, linkError.PageOnline.OnlineStatus));
                Assert.Equal((OnlineState.Offline, OnlineState.Offline), (linkClosed.SiteOnline.OnlineStatus, linkClosed.PageOnline.OnlineStatus));
            }
        }

        [Fact]
        public void CheckPage_SlowAnswer_IsReportedAsTimeOut()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                // The wait is 45 seconds instead of the default 15, because /slow holds its answer
                // for 40.
                LinkEdit link = Check(doc, _site.Root + "/slow", 45000);

                Assert.Equal((OnlineState.TimeOut, OnlineState.TimeOut), (link.SiteOnline.OnlineStatus, link.PageOnline.OnlineStatus));
            }
        }
    }
}
