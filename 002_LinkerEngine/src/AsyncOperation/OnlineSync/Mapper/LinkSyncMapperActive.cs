/*
 * Converts link sync records between the storage model (LinkSync) and the online model
 * (LinkReference). Going out, the ID is the site path and page path joined. Deleted rows become a
 * Delete change with no data. Coming back, the ID is parsed through LinkURL to recover the keys
 * and paths. Remote dates are converted to local time. A missing server version becomes 0.
 */
using System;
using Linker.Online.Model.Sync.Active.Link;
using Linker.Online.Model.Sync.Active.Link.LinkParts;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model.Sync;
using LinkSync = Linker.Storage.Contract.Model.Sync.LinkSync;
using Linker.Storage.Contract.Structure;

namespace Linker.Engine.AsyncOperation.OnlineSync.Mapper
{
    public static class LinkSyncMapperActive
    {
        public static LinkReference ToLinkData(LinkSync dto)
        {
            // A site path "A" and page path "B" give ID "AB". A deleted row sends a null payload,
            // so only the ID and change type travel.
            var linkReference = new LinkReference
            {
                ID = dto.Site_Path + dto.Page_Path,
                Change = dto.Deleted ? Online.Constants.SyncChange.Delete : Online.Constants.SyncChange.Update,
                Data = dto.Deleted ? null : new LinkData {Site = ToSiteData(dto), Page = ToPageData(dto)}
            };

            return linkReference;
        }

        public static SiteData ToSiteData(LinkSync dto)
        {
            return new SiteData
            {
                Description = dto.Site_Description,
                Rating = dto.Site_Rating,
                ServerVersion = dto.ServerVersion.GetValueOrDefault()
            };
        }

        public static PageData ToPageData(LinkSync dto)
        {
            // The pattern match copies the date when present and null otherwise. A null server
            // version becomes 0.
            return new PageData
            {
                Name = dto.Page_Name,
                Description = dto.Page_Description,
                Rating = dto.Page_Rating,
                DateExpires = dto.Page_Expires is { } dtExpires ? dtExpires : null,
                DateLastClick = dto.Page_LastClick is { } dtLastClick ? dtLastClick : null,
                ServerVersion = dto.ServerVersion.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Only the page and site IDs that LinkURL derives from the reference ID are kept.
        /// </summary>
        public static LinkKeySync ToLinkKeySync(LinkReference dto)
        {
            var linkURL = new LinkURL(dto.ID);

            return new LinkKeySync
            {
                PageID = linkURL.PageID,
                SiteID = linkURL.SiteID
            };
        }

        public static LinkSync ToLinkSync(LinkReference dto)
        {
            var linkURL = new LinkURL(dto.ID);
            // The keys, paths and delete flag come from the ID and change alone, so a reference
            // without data still yields an identifiable row.
            var linkSync = new LinkSync
            {
                Page_ID = linkURL.PageID,
                Page_Path = linkURL.PagePath,
                Site_ID = linkURL.SiteID,
                Site_Path = linkURL.SitePath,

                Deleted = dto.Change == Online.Constants.SyncChange.Delete
            };

            // Data is only read when present. A reference without data keeps every descriptive
            // field and ServerVersion at their defaults.
            if (dto.Data != null)
            {
                linkSync.Page_ID = linkURL.PageID;
                linkSync.Page_Path = linkURL.PagePath;
                linkSync.Page_Name = dto.Data.Page.Name;
                linkSync.Page_Description = dto.Data.Page.Description;
                linkSync.Page_Rating = dto.Data.Page.Rating;
                linkSync.Page_Expires = FromRemote(dto.Data.Page.DateExpires);
                linkSync.Page_LastClick = FromRemote(dto.Data.Page.DateLastClick);
                linkSync.ServerVersion = dto.Data.Page.ServerVersion;

                linkSync.Site_ID = linkURL.SiteID;
                linkSync.Site_Path = linkURL.SitePath;
                linkSync.Site_Description = dto.Data.Site.Description;
                linkSync.Site_Rating = dto.Data.Site.Rating;

                // Assigned after the page's version, so the row ends up with the site's server
                // version.
                linkSync.ServerVersion = dto.Data.Site.ServerVersion;
            }

            return linkSync;
        }

        static DateTime? FromRemote(DateTimeOffset? dateTimeOffset)
        {
            // Keeps a null date as null. Otherwise the offset is converted to the local clock.
            return dateTimeOffset.HasValue ? (DateTime?) dateTimeOffset.Value.LocalDateTime : null;
        }

        /// <summary>
        /// Four named states map across by name. A null state and any other value map to Ok.
        /// </summary>
        static Online.Constants.RemoteOnlineState ToRemote(OnlineState? iconOnlineState)
        {
            if (iconOnlineState.HasValue)
                switch (iconOnlineState.Value)
                {
                    case OnlineState.ClickError:
                        return Online.Constants.RemoteOnlineState.ClickError;
                    case OnlineState.ClientError:
                        return Online.Constants.RemoteOnlineState.ClientError;
                    case OnlineState.MultiRedirect:
                        return Online.Constants.RemoteOnlineState.MultiRedirect;
                    case OnlineState.RedirectToMain:
                        return Online.Constants.RemoteOnlineState.RedirectToMain;
                }

            return Online.Constants.RemoteOnlineState.Ok;
        }

        /// <summary>
        /// The reverse of the mapping above. Null and any unlisted remote state become Ok.
        /// </summary>
        static OnlineState FromRemote(Online.Constants.RemoteOnlineState? iconOnlineState)
        {
            if (iconOnlineState.HasValue)
                switch (iconOnlineState.Value)
                {
                    case Online.Constants.RemoteOnlineState.ClickError:
                        return OnlineState.ClickError;
                    case Online.Constants.RemoteOnlineState.ClientError:
                        return OnlineState.ClientError;
                    case Online.Constants.RemoteOnlineState.MultiRedirect:
                        return OnlineState.MultiRedirect;
                    case Online.Constants.RemoteOnlineState.RedirectToMain:
                        return OnlineState.RedirectToMain;
                }

            return OnlineState.Ok;
        }

        /// <summary>
        /// UpdatedError, NotSupported and Broken map across. Null and any other icon state become
        /// Ok.
        /// </summary>
        static Online.Constants.RemoteIconOnlineState ToRemote(IconOnlineState? iconOnlineState)
        {
            if (iconOnlineState.HasValue)
                switch (iconOnlineState.Value)
                {
                    case IconOnlineState.UpdatedError:
                        return Online.Constants.RemoteIconOnlineState.UpdatedError;
                    case IconOnlineState.NotSupported:
                        return Online.Constants.RemoteIconOnlineState.NotSupported;
                    case IconOnlineState.Broken:
                        return Online.Constants.RemoteIconOnlineState.Broken;
                }

            return Online.Constants.RemoteIconOnlineState.Ok;
        }

        /// <summary>
        /// The reverse icon mapping. Null and any unlisted remote icon state become Ok.
        /// </summary>
        static IconOnlineState FromRemote(Online.Constants.RemoteIconOnlineState? iconOnlineState)
        {
            if (iconOnlineState.HasValue)
                switch (iconOnlineState.Value)
                {
                    case Online.Constants.RemoteIconOnlineState.UpdatedError:
                        return IconOnlineState.UpdatedError;
                    case Online.Constants.RemoteIconOnlineState.NotSupported:
                        return IconOnlineState.NotSupported;
                    case Online.Constants.RemoteIconOnlineState.Broken:
                        return IconOnlineState.Broken;
                }

            return IconOnlineState.Ok;
        }
    }
}
