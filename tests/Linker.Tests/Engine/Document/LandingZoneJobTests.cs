/*
 * Tests of the landing zone, a shared document that links pass through. They cover a browser
 * message written as JSON by the message host and imported, links pushed in from a document's
 * folder and pulled out into another, the link count after a pull, and recovery from a damaged
 * zone file. DocumentMacrosLZ.LandingZone is static, so each test that sets it clears it again in
 * finally and a failure cannot leave a zone set for the next test. Each job starts through
 * AsyncUpdate and is awaited with EngineZone.Run, so its results are stored before the next step.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Linker.Engine.Actions.Update.Construct;
using Linker.Engine.Document;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Structure;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace Linker.Tests.Engine.Document
{
    [Collection("Engine")]
    public class LandingZoneJobTests
    {
        /// <summary>
        /// The browser extension's message through the message host (001), which files it in the user's "Browser Links"
        /// </summary>
        private static void SendToMessageHost(string strMessage)
        {
            // Walks five levels up from the test output folder, then takes the host's output under
            // the same configuration and target-framework folder names.
            DirectoryInfo tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            string strHost = Path.Combine(tfm.Parent.Parent.Parent.Parent.Parent.FullName, "001_HTMLCleaner", "bin", tfm.Parent.Name, tfm.Name, "Linker.MessageHost.dll");
            // Both streams are redirected so the message can be written to standard input and the
            // output drained.
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", $"\"{strHost}\"") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            // HOME and XDG_CONFIG_HOME point at the test root, which is where the user folders
            // read below are found.
            psi.Environment["HOME"] = EngineZone.Root;
            psi.Environment["XDG_CONFIG_HOME"] = Path.Combine(EngineZone.Root, ".config");
            // The message is serialized as a JSON string, so the body is a quoted literal of the
            // message text.
            byte[] body = Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(strMessage));
            using Process host = Process.Start(psi);
            // The body follows a length prefix from BitConverter.GetBytes, in the machine's byte
            // order, as native messaging frames a message.
            host.StandardInput.BaseStream.Write(BitConverter.GetBytes(body.Length).Concat(body).ToArray());
            host.StandardInput.Close();
            // Reading output to the end before WaitForExit keeps a full output pipe from stalling
            // the host.
            host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(30000));
        }

        private static string[] ZoneLinks(LinkerDocument zone)
        {
            // Sorting the URLs makes comparisons independent of storage order.
            return zone.LinkerStorage.CreateLinkViewFetchConstruct(null).FetchAllURLs().Select(o => o.URL).OrderBy(o => o).ToArray();
        }

        [Fact]
        public void LandingZone_ImportsBrowserLinks_TakesPushedLinks_AndGivesPulledOnes()
        {
            string strZone = Path.Combine(EngineZone.EnvironmentService.MakeUserSubDirectory("Landing Zone"), "Shared.linker");
            // CheckDocument gives a document for the path; the last test shows it replacing a
            // damaged file.
            LinkerDocument zone = DocumentMacrosLZ.CheckDocument(strZone);
            DocumentMacrosLZ.LandingZone = zone;
            try
            {
                Assert.True(zone.LandingZone);
                // The zone takes the application's user settings before any job runs.
                DocumentMacros.ApplySettings(zone, ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings);
                SendToMessageHost("{\"source\":\"chrome\",\"location\":\"https://site.example/list.html\",\"text\":\"<a href='/one'>One</a> <a href='https://other.example/two'>Two</a>\"}");
                string strBrowserLinks = EngineZone.EnvironmentService.MakeUserSubDirectory("Browser Links");
                // The host leaves exactly one JSON file in Browser Links.
                Assert.Single(Directory.GetFiles(strBrowserLinks, "*.json"));

                ConstructBrowserLinksResult imported = EngineZone.Run<ConstructBrowserLinksResult>(done => zone.AsyncUpdate.StartConstructBrowserLinks(strBrowserLinks, string.Empty, string.Empty, done));
                // Both anchors are imported, and the relative /one is resolved against the
                // message's location.
                Assert.Equal(2, imported.LinkCount);
                // The import empties the folder it read.
                Assert.Empty(Directory.GetFiles(strBrowserLinks));
                Assert.Equal(new[] { "https://other.example/two", "https://site.example/one" }, ZoneLinks(zone));

                using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
                Folder work = new ContextLocation(document.LinkerStorage).GetFolder("Work", true);
                DocumentJobTests.AddLink(document, "http://example.com/a", "A");
                document.LinkerStorage.LinkFolderStorage.UpdateFolders(document.OpenLinkStorage().OpenLink("http://example.com/a").Page.ID, new[] { work.ID }, true);

                // Pushing a link of Work copies it into the zone.
                EngineZone.Run<ConstructLinksPushResult>(done => document.AsyncUpdate.StartConstructLinksPush("Work", new[] { new LinkURL("http://example.com/a") }, false, done));
                Assert.Contains("http://example.com/a", ZoneLinks(zone));
                DocumentJobTests.AddLink(document, "http://example.com/home", "Home");
                // Pushing the whole Work location removes the folder from the document, and the
                // link filed only in Home stays out of the zone.
                EngineZone.Run<ConstructLocationPushResult>(done => document.AsyncUpdate.StartConstructLocationPush("Work", true, done));
                Assert.Null(new ContextLocation(document.LinkerStorage).GetFolder("Work", false));
                Assert.DoesNotContain("http://example.com/home", ZoneLinks(zone));
                // Pulling takes the link out of the zone and files it in the document's new Inbox
                // folder.
                EngineZone.Run<ConstructLinksPullResult>(done => document.AsyncUpdate.StartConstructLinksPull("Inbox", new[] { new LinkURL("https://other.example/two") }, true, done));
                Assert.Equal(new[] { "http://example.com/a", "https://site.example/one" }, ZoneLinks(zone));
                Folder inbox = new ContextLocation(document.LinkerStorage).GetFolder("Inbox", false);
                // The pulled link is filed in Inbox and nowhere else.
                Assert.Equal(new[] { inbox.ID }, document.LinkerStorage.LinkFolderStorage.FetchFolderIDs(document.OpenLinkStorage().OpenLink("https://other.example/two").Page.ID));

                // Disposing the zone and opening it again shows its two links were written to its
                // file.
                zone.Dispose();
                zone = DocumentMacrosLZ.CheckDocument(strZone);
                Assert.Equal(2, ZoneLinks(zone).Length);
            }
            finally
            {
                DocumentMacrosLZ.LandingZone = null;
                zone?.Dispose();
            }
        }

        [Fact]
        public void LinksPulledFromTheLandingZone_AreCountedAgain()
        {
            EngineZone.StartOnWindow();
            using LinkerDocument zone = DocumentMacrosLZ.CheckDocument(EngineZone.NewPath("Shared.linker"));
            DocumentMacrosLZ.LandingZone = zone;
            try
            {
                DocumentJobTests.AddLink(zone, "https://other.example/one", "One");
                DocumentJobTests.AddLink(zone, "https://other.example/two", "Two");
                using LinkerDocument document = DocumentMacros.CreateDocument(EngineZone.NewPath());
                for (int intIndex = 0; intIndex < 5; intIndex++)
                    DocumentJobTests.AddLink(document, "http://example.com/" + intIndex, "Page " + intIndex);
                Assert.Equal(5, EngineZone.FetchCount(document));
                // The count has to reach 7 after the pull: the 5 links of the document plus the 2
                // taken from the zone.
                EngineZone.JoinCount(document);

                // The zone's URLs are read before the pull starts, so both of its links are
                // requested.
                EngineZone.Run<ConstructLinksPullResult>(done => document.AsyncUpdate.StartConstructLinksPull("Inbox", ZoneLinks(zone).Select(o => new LinkURL(o)), false, done));
                EngineZone.WaitCount(document, 7);
            }
            finally
            {
                DocumentMacrosLZ.LandingZone = null;
            }
        }

        [Fact]
        public void DamagedLandingZoneFile_IsReplacedByAnEmptyZone()
        {
            string strZone = EngineZone.NewPath("Shared.linker");
            // A plain text file sits where a database is expected.
            File.WriteAllText(strZone, "not a database");
            using LinkerDocument zone = DocumentMacrosLZ.CheckDocument(strZone);

            Assert.True(zone.LandingZone);
            // The replacement file is still a landing zone, and it holds no links.
            Assert.Empty(ZoneLinks(zone));
        }
    }
}
