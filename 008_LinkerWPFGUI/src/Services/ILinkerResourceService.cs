using Linker.Engine.Document;
using Linker.Engine.Helper;
using Linker.Engine.AsyncOperation.OnlineAquisition;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WPFGUI.Common;

using System.Collections.Generic;

namespace Linker.WPFGUI.Services
{
    /// <summary>
    /// Want some CL common object to be available application wide?
    /// </summary>
    public interface ILinkerResourceService : IService
    {
        #region - Shared Objects

        /// <summary>
        /// Shared manager that fetches link data online.
        /// </summary>
        AquisitionManager AquisitionManager { get; }

        /// <summary>
        /// If no document is open presently then this contains a non-shared document.
        /// </summary>
        LinkerDocument LandingZone { get; }

        /// <summary>
        /// Most recently used files, shared by every window.
        /// </summary>
        MRUFileCollection MRUFiles { get; }

        BrowserEntry DefaultBrowser { get; }

        /// <summary>
        /// Browsers found on this machine; ResetBrowsers rebuilds this list.
        /// </summary>
        List<BrowserEntry> InstalledBrowsers { get; }

        /// <summary>
        /// Reset our browsers
        /// </summary>
        void ResetBrowsers();

        /// <summary>
        /// Find a browser by browserId
        /// </summary>
        BrowserEntry FindBrowser(string browserId);

        #endregion
    }
}
