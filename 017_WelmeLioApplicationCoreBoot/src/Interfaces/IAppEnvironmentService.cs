using WelmeLio.ApplicationCore.Boot.Services;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// The folders the application keeps its files in
    /// </summary>
    public interface IAppEnvironmentService
    {
        /// <summary>
        /// The folder of the user's data for this product
        /// </summary>
        string UserDataPath { get; }

        /// <summary>
        /// Create, if needed, a folder in the user's data folder and give its full path
        /// </summary>
        string MakeUserSubDirectory(string strName);

        /// <summary>
        /// Create, if needed, a folder in the application's temporary folder and give its full path
        /// </summary>
        string MakeApplicationTempDirectory(string strName);

        /// <summary>
        /// Create, if needed, a folder in the application's own folder and give its full path
        /// </summary>
        string MakeApplicationSubDirectory(string strName);

        /// <summary>
        /// The addresses of the online places the application talks to
        /// </summary>
        OnlineLocale OnlineLocale { get; }

        /// <summary>
        /// Gives the memory freed by a large change (a document closed or loaded) back in the background
        /// </summary>
        void StartMemoryCleanup();
    }
}
