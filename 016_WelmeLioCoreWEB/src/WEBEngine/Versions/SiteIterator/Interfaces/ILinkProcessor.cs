using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Interface;

namespace WelmeLio.Core.WEBEngine.Versions.SiteIterator.Interfaces
{
    /// <summary>
    /// A processor of the pages a site scan finds; the scan results of the application take this
    /// role
    /// </summary>
    public interface ILinkProcessor
    {
        /// <summary>
        /// Takes one fetched page of the site (a fetch result, or an error result for a page
        /// that could not be read) and the text it was first linked with (empty for the start
        /// page). Calls come one at a time.
        /// </summary>
        void ProcessPage(IResultBase resultPage, string strName);
    }
}
