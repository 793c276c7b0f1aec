/*
 * Checks that the icon a checked page names, or the site's /favicon.ico when it names none, is
 * downloaded and stored. The helper chains the steps for one page: a manual check, a wait for the
 * site's IconPath, a download through AsyncRead, a wait for IconStatus to leave Unknown, and a
 * wait for the stored image. The test runs only where WindowsFact lets it.
 */
using Linker.Engine.Document;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// Icons named by a checked page, or the site's /favicon.ico, are downloaded and stored
    /// </summary>
    [Collection("Engine")]
    public class IconTests : IClassFixture<CheckSite>
    {
        private readonly CheckSite _site;

        public IconTests(CheckSite site)
        {
            _site = site;
        }

        /// <summary>
        /// Checks the page, then downloads its icon as the link list does for an icon it lacks
        /// </summary>
        private static (string, OnlineIcon, LinkEdit) CheckAndDownload(LinkerDocument doc, string strURL)
        {
            doc.StartServices(false);
            doc.LinkCheckManager.CheckPage(strURL, true, true);
            // The check is what sets IconPath, so the download cannot start until this wait ends.
            string strIcon = CheckEngine.WaitFor(() => doc.LinkerStorage.LinkEditStorage.OpenLink(strURL)?.SiteOnline?.IconPath, s => s != null);
            doc.AsyncRead.StartDownloadIcon(strIcon);
            // Status and image are stored apart, so each is polled on its own.
            LinkEdit link = CheckEngine.WaitFor(() => doc.LinkerStorage.LinkEditStorage.OpenLink(strURL), l => l.SiteOnline.IconStatus != IconOnlineState.Unknown);
            Assert.Equal(IconOnlineState.OnlineSucceeded, link.SiteOnline.IconStatus);
            OnlineIcon icon = CheckEngine.WaitFor(() => doc.LinkerStorage.IconStorage.FetchIcon(strIcon), i => i != null && i.HaveImage);
            return (strIcon, icon, link);
        }

        [WindowsFact]
        public void PageIconAndSiteFavicon_BecomeTheStoredIcon()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                var (strIcon, icon, link) = CheckAndDownload(doc, _site.Root + "/page.html");
                Assert.Equal(_site.Root + "/icon.png", strIcon);
                // The first four bytes are compared with the PNG signature.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, icon.Image[..4]);

                // plain.html names no icon, so the path found is the site's /favicon.ico.
                var (strFavicon, favicon, _) = CheckAndDownload(doc, _site.Root + "/plain.html");
                Assert.Equal(_site.Root + "/favicon.ico", strFavicon);
                // The ICO served for /favicon.ico starts with 0, 0, so a PNG signature here means
                // the stored image differs from the raw ICO file.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, favicon.Image[..4]);
            }
        }
    }
}
