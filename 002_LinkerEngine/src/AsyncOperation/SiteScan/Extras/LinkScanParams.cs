namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// Parameters a site scan runs with; a scan result keeps them (IResultScan.Params).
    /// </summary>
    public class LinkScanParams
    {
    }
}
