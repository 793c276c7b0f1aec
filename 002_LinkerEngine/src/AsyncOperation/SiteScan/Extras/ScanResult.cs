namespace Linker.Engine.AsyncOperation.SiteScan.Extras
{
    /// <summary>
    /// Report a site scan builds of the pages it found (IScanResult.Report).
    /// </summary>
    public class ScanResult
    {
    }
}
