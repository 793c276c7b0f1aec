/*
 * Scan result contract that adds the link scan parameters to the base result interface.
 */
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;
using Linker.Engine.AsyncOperation.SiteScan.Extras;
using WelmeLio.Core.WEB.Location;

namespace Linker.Engine.AsyncOperation.SiteScan.Interface
{
    public interface IResultScan : IResultBase
    {
        LinkScanParams Params { get; }
    }
}
