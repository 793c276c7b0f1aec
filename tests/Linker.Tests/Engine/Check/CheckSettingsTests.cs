/*
 * Tests that drive the link checker only through document settings, observing it by the
 * DateLastCheck stored for a page of the shared CheckSite. Each step writes LinkCheck values with
 * UpdateSetting, then calls LoadSettings and StartServices(false) before it looks at the checker,
 * so every change goes through the same reload-and-restart pair. The tests cover three things:
 * whether the checker runs at all, whether an unchecked link is taken inside or outside a time
 * window, and whether a link checked long ago is taken again once the lapse is shorter than its
 * age.
 */
using System;
using System.Threading;
using Linker.Engine.AsyncOperation.OnlineCheck.Constant;
using Linker.Engine.Document;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Settings;
using Xunit;

namespace Linker.Tests.Engine.Check
{
    /// <summary>
    /// The LinkCheck settings of the document decide whether the background check runs and when it
    /// takes the links not yet checked
    /// </summary>
    [Collection("Engine")]
    public class CheckSettingsTests : IClassFixture<CheckSite>
    {
        private readonly CheckSite _site;

        public CheckSettingsTests(CheckSite site)
        {
            _site = site;
        }

        /// <summary>
        /// Gives null when the link isn't stored, has no online page record, or was never checked;
        /// the null-conditional chain turns each of those cases into null instead of throwing.
        /// </summary>
        private static DateTime? LastCheck(LinkerDocument doc, string strURL)
        {
            return doc.LinkerStorage.LinkEditStorage.OpenLink(strURL)?.PageOnline?.DateLastCheck;
        }

        [Fact]
        public void DocumentSettings_DecideWhetherAndWhenTheBackgroundCheckRuns()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                string strURL = _site.Root + "/plain.html";
                // The link is saved without any check date, so its online date starts out null.
                doc.OpenLinkStorage().SaveLink(doc.OpenLinkStorage().OpenCreateLink(strURL, out _));

                // All off, as the options dialog saves them: nothing runs
                doc.UpdateSetting("LinkCheck/NewEnabled", false);
                doc.UpdateSetting("LinkCheck/BackgroundEnabled", false);
                doc.UpdateSetting("LinkCheck/IconDownload", false);
                doc.LoadSettings();
                doc.StartServices(false);
                Assert.False(doc.LinkCheckManager.IsRunning());

                // New links checked only in an hour's window that starts two hours from now
                TimeSpan timeStart = TimeSpan.FromHours((DateTime.Now.Hour + 2) % 24);
                // Example: at 22:xx the start is (22 + 2) % 24 = 0, so the window runs from 00:00
                // to 01:00. The modulo keeps the hour in 0..23, and the current time always falls
                // outside the window.
                doc.UpdateSetting("LinkCheck/NewEnabled", true);
                doc.UpdateSetting("LinkCheck/NewPeriod", CheckPeriod.BetweenTimes);
                doc.UpdateSetting("LinkCheck/NewStart", timeStart);
                doc.UpdateSetting("LinkCheck/NewEnd", timeStart + TimeSpan.FromHours(1));
                doc.LoadSettings();
                doc.StartServices(false);
                Assert.True(doc.LinkCheckManager.IsRunning());
                // The 1.5 second sleep gives a running checker time to act, so a null date
                // afterwards shows the window held it back.
                Thread.Sleep(1500);
                Assert.Null(LastCheck(doc, strURL));

                // At any time: the unchecked link is taken
                doc.UpdateSetting("LinkCheck/NewPeriod", CheckPeriod.Always);
                doc.LoadSettings();
                doc.StartServices(false);
                // WaitFor polls every 50 ms for up to 15 seconds until the check date appears.
                CheckEngine.WaitFor(() => LastCheck(doc, strURL), dt => dt != null);
            }
        }

        [Fact]
        public void BackgroundCheck_RechecksLinksCheckedLongerAgoThanTheLapse()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                string strURL = _site.Root + "/plain.html";
                LinkEdit link = doc.OpenLinkStorage().OpenCreateLink(strURL, out _);
                link.EnsureOnline();
                // A last check 20 days ago is older than a 15 day lapse but younger than a 30 day
                // one.
                link.PageOnline.DateLastCheck = DateTime.Now.AddDays(-20);
                doc.OpenLinkStorage().SaveLink(link);

                doc.UpdateSetting("LinkCheck/NewEnabled", false);
                doc.UpdateSetting("LinkCheck/BackgroundEnabled", true);
                doc.UpdateSetting("LinkCheck/BackgroundLapse", 30);
                doc.LoadSettings();
                doc.StartServices(false);
                Thread.Sleep(1500);
                // The date is still about 20 days old, so the 30 day lapse left the link alone;
                // the one-day margin allows for the time the test took.
                Assert.True(LastCheck(doc, strURL) < DateTime.Now.AddDays(-19));

                doc.UpdateSetting("LinkCheck/BackgroundLapse", 15);
                doc.LoadSettings();
                doc.StartServices(false);
                // A date within the last minute means the 15 day lapse made the checker take the
                // link again.
                CheckEngine.WaitFor(() => LastCheck(doc, strURL), dt => dt > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void NewDocument_TakesTheDefaultCheckSettings()
        {
            using (LinkerDocument doc = CheckEngine.CreateDocument())
            {
                // The defaults go through InitialiseDefaultSettings instead of UpdateSetting and
                // LoadSettings, so this covers that path into the checker.
                Setting settingDefaults = new Setting();
                settingDefaults.SetValue("LinkCheck/NewEnabled", false);
                settingDefaults.SetValue("LinkCheck/BackgroundEnabled", false);
                settingDefaults.SetValue("LinkCheck/IconDownload", false);
                DocumentMacros.InitialiseDefaultSettings(doc, settingDefaults);
                doc.StartServices(false);

                // With all three options off, the checker is not running even though services were
                // started.
                Assert.False(doc.LinkCheckManager.IsRunning());
            }
        }
    }
}
