using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Facilities the application offers its parts
    /// </summary>
    public class AppFacilitiesService : IAppFacilitiesService
    {
        #region Fields

        private readonly Setting _settingUser = new Setting();

        #endregion

        #region Properties

        /// <summary>
        /// The user's settings, held for the run of the application
        /// </summary>
        public Setting UserSettings
        {
            get { return _settingUser; }
        }

        #endregion
    }
}
