using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// The addresses of the online places the application talks to (e.g. SYNC_API, the online
    /// service's base address ending in '/'), kept in the user settings under "OnlineLocale"
    /// </summary>
    public class OnlineLocale
    {
        #region Fields

        private const string SETTINGS_PATH = "OnlineLocale";

        #endregion

        #region Methods

        /// <summary>
        /// The address set for the place, or strDefault when none is set
        /// </summary>
        public string GetPlaceValue(string strPlace, string strDefault)
        {
            string strValue = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings.GetValue<string>(SETTINGS_PATH + "/" + strPlace, null);
            return string.IsNullOrWhiteSpace(strValue) ? strDefault : strValue;
        }

        #endregion
    }
}
