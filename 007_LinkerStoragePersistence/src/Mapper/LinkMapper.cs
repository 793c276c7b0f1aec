/*
 * Maps the four records behind a link between table entities and LinkEditParts DTOs: site, page,
 * site online state and page online state. Each region has an UpdateDTO (entity to DTO), a Create
 * factory that sets keys and DateCreated for a new row, and an UpdateEntity (DTO to entity).
 * CreatePage, CreateSiteOnline and CreatePageOnline copy their SiteID or PageID from a parent
 * entity, so the site entity must exist before its page, and the page before its PageOnline row.
 * None of the UpdateDTO methods checks for a null entity.
 */
using System;

using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model.LinkEditParts;
using Linker.Storage.Persistence.Model.Table;

namespace Linker.Storage.Persistence.Mapper
{
    public static class LinkMapper
    {
        #region Site
        /// <summary>
        /// Only Description and Rating are copied to the DTO. ID and Path on the DTO are left as
        /// they were.
        /// </summary>
        internal static SiteLE UpdateDTO(SiteEntity entity, SiteLE dto)
        {
            dto.Description = entity.Description;
            dto.Rating = entity.Rating;
            return dto;
        }
        /// <summary>
        /// The ID is supplied by the caller rather than generated, and Description and Rating start
        /// at their defaults.
        /// </summary>
        public static SiteEntity CreateSite(long lngID, string strPath)
        {
            return new SiteEntity
            {
                ID = lngID,
                Path = strPath,

                DateCreated = DateTime.Now,
            };
        }
        /// <summary>
        /// Unlike the other UpdateEntity methods in this class, this one also overwrites the key
        /// fields ID and Path from the DTO.
        /// </summary>
        internal static SiteEntity UpdateEntity(SiteLE dto, SiteEntity entity)
        {
            entity.ID = dto.ID;
            entity.Path = dto.Path;
            entity.Description = dto.Description;
            entity.Rating = dto.Rating;
            return entity;
        }
        #endregion

        #region Page
        internal static PageLE UpdateDTO(PageEntity entity, PageLE dto)
        {
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            dto.Rating = entity.Rating;
            dto.DateExpires = entity.DateExpires;
            dto.DateLastClick = entity.DateLastClick;
            return dto;
        }
        public static PageEntity CreatePage(SiteEntity siteParent, long lngID, string strPath)
        {
            return new PageEntity
            {
                ID = lngID,
                
                SiteID = siteParent.ID,
                Path = strPath,
                
                DateCreated = DateTime.Now,
            };
        }
        /// <summary>
        /// Copies only editable fields. ID, SiteID, Path and DateCreated keep the values set by
        /// CreatePage.
        /// </summary>
        internal static PageEntity UpdateEntity(PageLE dto, PageEntity entity)
        {
            entity.Name = dto.Name;
            entity.Description = dto.Description;
            entity.Rating = dto.Rating;
            entity.DateExpires = dto.DateExpires;
            entity.DateLastClick = dto.DateLastClick;
            return entity;
        }
        #endregion

        #region SiteOnline
        internal static SiteOnlineLE UpdateDTO(SiteOnlineEntity entity, SiteOnlineLE dto)
        {
            dto.OnlineStatus = entity.OnlineStatus;
            dto.URL = entity.URL;
            dto.Name = entity.Name;
            dto.IconStatus = entity.IconStatus;
            dto.IconPath = entity.IconPath;
            return dto;
        }
        /// <summary>
        /// A new site online row starts in OnlineState.ResolveSiteFirst with its icon marked
        /// IconOnlineState.Unchecked. URL, Name and IconPath stay unset until UpdateEntity fills
        /// them.
        /// </summary>
        public static SiteOnlineEntity CreateSiteOnline(SiteEntity site)
        {
            return new SiteOnlineEntity
            {
                SiteID = site.ID,
                OnlineStatus = OnlineState.ResolveSiteFirst,
                IconStatus = IconOnlineState.Unchecked,
                
                DateCreated = DateTime.Now,
            };
        }
        internal static SiteOnlineEntity UpdateEntity(SiteOnlineLE dto, SiteOnlineEntity entity)
        {
            entity.OnlineStatus = dto.OnlineStatus;
            entity.URL = dto.URL;
            entity.Name = dto.Name;
            entity.IconStatus = dto.IconStatus;
            entity.IconPath = dto.IconPath;
            return entity;
        }
        #endregion
        
        #region PageOnline
        internal static PageOnlineLE UpdateDTO(PageOnlineEntity entity, PageOnlineLE dto)
        {
            dto.OnlineStatus = entity.OnlineStatus;
            dto.Path = entity.Path;
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            // A null or empty MIMEType column yields a null ContentType. Any other value is
            // wrapped in a MIMEType object.
            dto.ContentType = string.IsNullOrEmpty(entity.MIMEType) ? null : new WelmeLio.Core.WEB.Common.MIMETypes.MIMEType(entity.MIMEType);
            dto.LoadTime = entity.LoadTime;
            dto.DateLastCheck = entity.DateLastCheck;
            return dto;
        }
        /// <summary>
        /// Both SiteID and PageID are taken from the page entity, and the status starts as
        /// ResolveSiteFirst. No icon status is set here.
        /// </summary>
        public static PageOnlineEntity CreatePageOnline(PageEntity page)
        {
            return new PageOnlineEntity
            {
                SiteID = page.SiteID,
                PageID = page.ID,
                OnlineStatus = OnlineState.ResolveSiteFirst,

                DateCreated = DateTime.Now,
            };
        }
        internal static PageOnlineEntity UpdateEntity(PageOnlineLE dto, PageOnlineEntity entity)
        {
            entity.OnlineStatus = dto.OnlineStatus;
            entity.Path = dto.Path;
            entity.Name = dto.Name;
            entity.Description = dto.Description;
            // A null ContentType stores null. Because ToDTO also maps an empty column to null,
            // null and empty strings both read back as no content type.
            entity.MIMEType = dto.ContentType?.ToString();
            entity.LoadTime = dto.LoadTime;
            entity.DateLastCheck = dto.DateLastCheck;
            return entity;
        }
        #endregion
    }
}
