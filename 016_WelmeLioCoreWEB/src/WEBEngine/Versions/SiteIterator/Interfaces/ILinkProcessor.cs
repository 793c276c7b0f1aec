namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces
{
    /// <summary>
    /// A processor of the pages a site scan finds; the scan results of the application take this
    /// role
    /// </summary>
    public interface ILinkProcessor
    {
    }
}
