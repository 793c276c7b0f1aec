/*
 * Link processor contract that also exposes a ScanResult report of the scan.
 */
using WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces;
using Linker.Engine.AsyncOperation.SiteScan.Extras;

namespace Linker.Engine.AsyncOperation.SiteScan.Interface
{
    public interface IScanResult : ILinkProcessor
    {
		ScanResult Report { get; }
    }
}
