/*
 * Fetches a page from the local CheckSite fixture through AquisitionManager in two ways, as a
 * display page and as an analysis, both starting from a redirecting address. CheckEngine.Fetch
 * wraps each callback-based request and returns its result, which the asserts narrow to the
 * expected type before reading.
 */
using Linker.Engine.AsyncOperation.OnlineAquisition;
using Linker.Engine.AsyncOperation.OnlineAquisition.Result;
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Architecture.Interface;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The AquisitionManager the reading view and the edit dialog fetch pages through
    /// </summary>
    [Collection("Engine")]
    public class AquisitionTests : IClassFixture<CheckSite>
    {
        /// <summary>
        /// IClassFixture gives every fact in the class the same CheckSite instance, so the site is
        /// set up once.
        /// </summary>
        private readonly CheckSite _site;

        public AquisitionTests(CheckSite site)
        {
            _site = site;
        }

        [Fact]
        public void FetchDisplayPageAndAnalysis_GiveCleanedPageAndPageInfo()
        {
            using (AquisitionManager manager = new AquisitionManager())
            {
                // This path redirects, so both results also show where the redirect ends.
                string strURL = _site.Root + "/redirect1";

                ResultDisplayPageAquired display = Assert.IsType<ResultDisplayPageAquired>(CheckEngine.Fetch(act => manager.FetchDisplayPage(strURL, act)));
                string strPage = display.TextBuffer.ToString();
                // ResponseURL is the page reached after the redirect, not the requested address.
                Assert.Equal(_site.Root + "/page.html", display.ResponseURL);
                Assert.Contains("Some text of the page", strPage);
                // The display text has its scripts removed, and the icon's full address appears in
                // it.
                Assert.DoesNotContain("<script", strPage);
                Assert.Contains(_site.Root + "/icon.png", strPage);

                ResultAnalysisAquired analysis = Assert.IsType<ResultAnalysisAquired>(CheckEngine.Fetch(act => manager.FetchAnalysis(strURL, act)));
                // PageInfo reports the page as online, with its title and its description meta
                // value.
                Assert.Equal((OnlineState.Online, "Test Page", "A page to check"), (analysis.PageInfo.PageStatus, analysis.PageInfo.PageName, analysis.PageInfo.MetaData["description"]));
                // LinkData holds the icon's full address under 'icon'.
                Assert.Equal(_site.Root + "/icon.png", analysis.PageInfo.LinkData["icon"]);
            }
        }
    }
}
