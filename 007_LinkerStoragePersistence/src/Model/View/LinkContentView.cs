using Linker.Storage.Contract.Interface.Common;
using System;

namespace Linker.Storage.Persistence.Model.View
{
    /// <summary>
    /// Mapping of core db fields (or any others too) used by Link + PageLog queries
    /// </summary>
    public class LinkContentView : ILinkID, ISiteID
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

        /// <summary>
        /// OnlinePage.Path
        /// </summary>
        public string OnlineSitePath { get; set; }

        /// <summary>
        /// OnlinePage.Path
        /// </summary>
        public string OnlinePagePath { get; set; }

        /// <summary>
        /// OnlinePage.Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// OnlineContent.ContentHTML
        /// </summary>
        public string ContentHTML { get; set; }

        /// <summary>
        /// OnlineContent.ContentText
        /// </summary>
        public string ContentText { get; set; }

        /// <summary>
        /// OnlineContent.DateModified
        /// </summary>
        public DateTime DateModified { get; set; }
    }
}
