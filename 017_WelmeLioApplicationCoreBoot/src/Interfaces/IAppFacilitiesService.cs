using WelmeLio.Core.Settings;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// Facilities the application offers its parts
    /// </summary>
    public interface IAppFacilitiesService
    {
        /// <summary>
        /// The user's settings
        /// </summary>
        Setting UserSettings { get; }

        /// <summary>
        /// The application's settings on this machine
        /// </summary>
        Setting AppSettings { get; }

        /// <summary>
        /// Keeps the user's settings for the next run
        /// </summary>
        void SaveSettings();
    }
}
