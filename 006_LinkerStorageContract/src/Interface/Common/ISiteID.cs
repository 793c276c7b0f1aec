namespace Linker.Storage.Contract.Interface.Common
{
    /// <summary>
    /// Uniquely identifies the site
    /// </summary>
    public interface ISiteID
    {
        /// <summary>
        /// Site Database ID
        /// </summary>
        long SiteID { get; }
        /// <summary>
        /// Host path to site name (lower case)
        /// </summary>
        string SitePath { get; } // stripped of the www
    }
}
