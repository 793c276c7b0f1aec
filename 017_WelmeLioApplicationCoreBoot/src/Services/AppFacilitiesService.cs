using System;
using System.IO;
using Newtonsoft.Json;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// The application's facilities: the user and application settings, read from their files in the user
    /// data folder on first use and written back by SaveSettings, and when the application closes
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService, IScopeApplication
    {
        #region Fields

        private const string SETTINGS_FILE = "UserSettings.json";
        private const string APP_SETTINGS_FILE = "AppSettings.json";

        private readonly object _objLock = new object();
        private Setting _settingUser;
        private Setting _settingApp;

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
                        _settingUser = LoadSettings(SETTINGS_FILE);
                    return _settingUser;
                }
            }
        }

        /// <summary>
        /// The settings of the application on this machine, kept beside the user settings
        /// </summary>
        public Setting AppSettings
        {
            get
            {
                lock (_objLock)
                {
                    if (_settingApp == null)
                        _settingApp = LoadSettings(APP_SETTINGS_FILE);
                    return _settingApp;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the user and application settings to their files
        /// </summary>
        public void SaveSettings()
        {
            Setting settingUser = UserSettings;
            Setting settingApp = AppSettings;
            lock (_objLock)
            {
                WriteSettings(SETTINGS_FILE, settingUser);
                WriteSettings(APP_SETTINGS_FILE, settingApp);
            }
        }

        #endregion

        #region IScopeApplication

        void IScopeApplication.InitialiseApplication()
        {
        }

        void IScopeApplication.StartApplication()
        {
        }

        /// <summary>
        /// What the session wrote into the settings is kept for the next start
        /// </summary>
        void IScopeApplication.CloseApplication(Exception expError)
        {
            SaveSettings();
        }

        #endregion

        #region Private

        private static string SettingsFilePath(string strFileName)
        {
            return Path.Combine(ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().UserDataPath, strFileName);
        }

        private static void WriteSettings(string strFileName, Setting setting)
        {
            string strPath = SettingsFilePath(strFileName);
            string strTemp = strPath + ".tmp";
            File.WriteAllText(strTemp, JsonConvert.SerializeObject(setting, Formatting.Indented));
            File.Move(strTemp, strPath, true);
        }

        private static Setting LoadSettings(string strFileName)
        {
            string strPath = SettingsFilePath(strFileName);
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
