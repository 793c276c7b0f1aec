namespace Linker.Storage.Contract.Interface.Common
{
    /// <summary>
    /// Uniquely identifies the web link
    /// </summary>
    public interface ILinkID
        : ISiteID
    {
        /// <summary>
        /// Page Database ID
        /// </summary>
        long PageID { get; }
        /// <summary>
        /// URL path to the page (after the host - includes the query string)
        /// </summary>
        string PagePath { get; }
    }
}
