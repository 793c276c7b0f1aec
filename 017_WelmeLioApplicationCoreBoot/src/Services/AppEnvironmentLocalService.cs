using System;
using System.IO;
using System.Runtime;
using System.Threading;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.Boot.Services
{
    /// <summary>
    /// Folders of a product installed on this machine: the user's data sits in the user's
    /// application-data folder (on Linux $XDG_CONFIG_HOME or ~/.config) under the product code,
    /// the temporary files in the system's temporary folder under the product code
    /// </summary>
    public class AppEnvironmentLocalService : IAppEnvironmentService
    {
        #region Fields

        private readonly OnlineLocale _olOnline = new OnlineLocale();

        #endregion

        #region Properties

        /// <summary>
        /// The folder of the user's data for this product, created if needed
        /// </summary>
        public string UserDataPath
        {
            get
            {
                string strPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), ProductCode);
                Directory.CreateDirectory(strPath);
                return strPath;
            }
        }

        /// <summary>
        /// The addresses of the online places, from the user settings
        /// </summary>
        public OnlineLocale OnlineLocale
        {
            get { return _olOnline; }
        }

        private static string ProductCode
        {
            get { return ZoneApplication.Current.Services.Locate<IAppProductService>().ProductCode; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create, if needed, a folder in the user's data folder and give its full path
        /// </summary>
        public string MakeUserSubDirectory(string strName)
        {
            return Directory.CreateDirectory(Path.Combine(UserDataPath, strName)).FullName;
        }

        /// <summary>
        /// Create, if needed, a folder in the application's own folder and give its full path
        /// </summary>
        public string MakeApplicationSubDirectory(string strName)
        {
            return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, strName)).FullName;
        }

        /// <summary>
        /// Gives the memory freed by a large change back in the background: a full, compacting collection
        /// </summary>
        public void StartMemoryCleanup()
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true, true);
            });
        }

        /// <summary>
        /// Create, if needed, a folder in the application's temporary folder and give its full path
        /// </summary>
        public string MakeApplicationTempDirectory(string strName)
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), ProductCode, strName)).FullName;
        }

        #endregion
    }
}
