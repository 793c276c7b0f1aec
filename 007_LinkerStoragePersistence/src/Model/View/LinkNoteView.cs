using Linker.Storage.Contract.Interface.Common;
using System;

namespace Linker.Storage.Persistence.Model.View
{
    /// <summary>
    /// Mapping of core db fields (or any others too) used by Link queries
    /// </summary>
    public class LinkNoteView : ILinkID, ISiteID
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
        /// OnlinePage.Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// OnlineNote.Note
        /// </summary>
        public string Note { get; set; }

        /// <summary>
        /// OnlinePage.DateModified
        /// </summary>
        public DateTime? DateModified { get; set; }
    }
}
