using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;

namespace Linker.Storage.Persistence.Model.View
{
    /// <summary>
    /// Mapping of core db fields (or any others too) used by Link queries
    /// </summary>
    public class LinkURLView : ILinkID, ISiteID
    {
        /// <summary>
        /// See ISiteID
        /// </summary>
        public long SiteID { get; set; }

        /// <summary>
        /// See ISiteID
        /// </summary>
        public string SitePath { get; set; }

        /// <summary>
        /// See ILinkID
        /// </summary>
        public long PageID { get; set; }

        /// <summary>
        /// See ILinkID
        /// </summary>
        public string PagePath { get; set; }
    }
}
