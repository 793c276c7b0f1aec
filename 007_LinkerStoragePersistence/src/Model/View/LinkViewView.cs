using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using System;

namespace Linker.Storage.Persistence.Model.View
{
    /// <summary>
    /// Mapping of core db fields (or any others too) used by Link queries
    /// </summary>
    public class LinkViewView : ILinkID, ISiteID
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
        /// Page name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Page description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Page has note attached
        /// </summary>
        public bool HasNote { get; set; }

        /// <summary>
        /// Page has an archived offline file?
        /// </summary>
        public bool HasContent { get; set; }

        /// <summary>
        /// See Page.Rating
        /// </summary>
        public int Rating { get; set; }

        /// <summary>
        /// See Page.Expires
        /// </summary>
        public DateTime? Expires { get; set; }

        /// <summary>
        /// Last click
        /// </summary>
        public DateTime? LastClick { get; set; }

        /// <summary>
        /// See Page.Created
        /// </summary>
        public DateTime Created { get; set; }

        /// <summary>
        /// Page.Modified
        /// </summary>
        public DateTime Modified { get; set; }

        /// <summary>
        /// Tag ID
        /// </summary>
        public Guid? TagID { get; set; }

        /// <summary>
        /// Tag name
        /// </summary>
        public string TagName { get; set; }

        /// <summary>
        /// Tag color
        /// </summary>
        public int? TagColor { get; set; }

        /// <summary>
        /// Folder ID
        /// </summary>
        public Guid? FolderID { get; set; }

        /// <summary>
        /// Fodler's parent id
        /// </summary>
        public Guid? FolderParentID { get; set; }

        /// <summary>
        /// Folder name
        /// </summary>
        public string FolderName { get; set; }

        /// <summary>
        /// Page status
        /// </summary>
        public OnlineState? PageStatus { get; set; }

        /// <summary>
        /// Icon status
        /// </summary>
        public IconOnlineState? IconStatus { get; set; }

        /// <summary>
        /// Icon path
        /// </summary>
        public string IconPath { get; set; }

        /// <summary>
        /// Page or icon last check (based on icon first, then page status)
        /// </summary>
        public DateTime? LastCheck { get; set; }

        /// <summary>
        /// Page meta modified
        /// </summary>
        public DateTime? PageModified { get; set; }

        /// <summary>
        /// Site meta modified
        /// </summary>
        public DateTime? SiteModified { get; set; }

        /// <summary>
        /// Page meta online modified
        /// </summary>
        public DateTime? PageOnlineModified { get; set; }

        /// <summary>
        /// Site meta online modified
        /// </summary>
        public DateTime? SiteOnlineModified { get; set; }

        /// <summary>
        /// Note modified
        /// </summary>
        public DateTime? PageNoteModified { get; set; }

        /// <summary>
        /// Content modified (based on Content, before ContentText)
        /// </summary>
        public DateTime? OnlineContentModified { get; set; }

        /// <summary>
        /// Tag meta modified
        /// </summary>
        public DateTime? TagModified { get; set; }

        /// <summary>
        /// Folder page modified
        /// </summary>
        public DateTime? FolderModified { get; set; }
    }
}
