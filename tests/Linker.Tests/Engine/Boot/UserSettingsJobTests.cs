/*
 * Checks that user settings written in one session reach the next. Values are set through the
 * located facilities service, and every IScopeApplication service is told to close. Then a new
 * AppFacilitiesService and the environment's online locale are read back, with UserSettings.json
 * expected under the user data path.
 */
using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace Linker.Tests.Engine.Boot
{
    [Collection("Engine")]
    public class UserSettingsJobTests
    {
        [Fact]
        public void SettingsWrittenDuringASession_AreSavedAtCloseAndReadByTheNextRun()
        {
            IAppEnvironmentService environment = EngineZone.EnvironmentService;
            IAppFacilitiesService facilities = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
            facilities.UserSettings.SetValue("Sync/UserName", "ann@example.org");
            // A key under OnlineLocale/ is read back below by the environment as the place value
            // SYNC_API, without the prefix.
            facilities.UserSettings.SetValue("OnlineLocale/SYNC_API", "http://127.0.0.1:5080/");
            // the program's close tells its services, as BootStrapBase.CloseApplication does
            foreach (IScopeApplication scope in ZoneApplication.Current.Services.FindAll<IScopeApplication>())
                scope.CloseApplication(null);

            // The close has written the settings file.
            Assert.True(File.Exists(Path.Combine(environment.UserDataPath, "UserSettings.json")));
            // A newly built service reads its settings afresh, as a later start would.
            AppFacilitiesService nextRun = new AppFacilitiesService();
            Assert.Equal("ann@example.org", nextRun.UserSettings.GetValue("Sync/UserName", string.Empty));
            Assert.Equal("http://127.0.0.1:5080/", environment.OnlineLocale.GetPlaceValue("SYNC_API", null));
        }
    }
}
