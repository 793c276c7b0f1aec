using System.IO;
using Newtonsoft.Json;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// The application's facilities: the user settings, read from the settings file in the user
    /// data folder on first use and written back by SaveSettings
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService
    {
        #region Fields

        private const string SETTINGS_FILE = "UserSettings.json";

        private readonly object _objLock = new object();
        private Setting _settingUser;

        #endregion

        #region Properties

        /// <summary>
        /// The user settings
        /// </summary>
        public Setting UserSettings
        {
            get
            {
                lock (_objLock)
                {
                    if (_settingUser == null)
                        _settingUser = LoadSettings();
                    return _settingUser;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the user settings to the settings file
        /// </summary>
        public void SaveSettings()
        {
            Setting settingUser = UserSettings;
            string strPath = SettingsFilePath;
            string strTemp = strPath + ".tmp";
            lock (_objLock)
            {
                File.WriteAllText(strTemp, JsonConvert.SerializeObject(settingUser, Formatting.Indented));
                File.Move(strTemp, strPath, true);
            }
        }

        #endregion

        #region Private

        private static string SettingsFilePath
        {
            get { return Path.Combine(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath, SETTINGS_FILE); }
        }

        private static Setting LoadSettings()
        {
            string strPath = SettingsFilePath;
            if (!File.Exists(strPath))
                return new Setting();
            try
            {
                return JsonConvert.DeserializeObject<Setting>(File.ReadAllText(strPath)) ?? new Setting();
            }
            catch (JsonException)
            {
                // A damaged file gives empty settings; the next save replaces it.
                return new Setting();
            }
        }

        #endregion
    }
}
