/*
 * Converts sync records between the passive online model's flat transfer types and the storage
 * side's EntityReference wrappers, for folders, folder pages, tags, tag pages, links and link
 * notes. Each To...Data method copies the key, turns a null ServerVersion into 0, and builds the
 * entity only when the record is not marked deleted, leaving Entity null otherwise. Each To...Sync
 * method reverses this: it sets Deleted exactly when Entity is null and copies entity fields only
 * when the entity is present. The private FromRemote and ToRemote overloads translate nullable
 * dates and state enums.
 */
using System;
using Linker.Online.Constants;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Online.Model.Sync.Passive.Entity;
using Linker.Online.Model.Sync.Passive.Entity.LinkParts;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Model.Sync;
using WelmeLio.Core.IO.SyncStore.Contract.Model;

namespace Linker.Engine.AsyncOperation.OnlineSync.Mapper
{
    public static class LinkSyncMapperPassive
    {
        //  FolderData
        //------------------------------------------------------
        public static EntityReference<Guid, FolderData> ToFolderData(FolderSync dto)
        {
            // A null ServerVersion becomes 0, so a record the server has not versioned reads as
            // version 0. A deleted record keeps its ID and version but gets a null Entity, which
            // ToFolderSync turns back into Deleted = true.
            EntityReference<Guid, FolderData> entityReference = new EntityReference<Guid, FolderData>
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new FolderData
                    {
                        ParentID = dto.ParentID,
                        Name = dto.Name,
                        Depth = dto.Depth
                    }
                    : null
            };

            return entityReference;
        }

        public static FolderSync ToFolderSync(EntityReference<Guid, FolderData> dto)
        {
            // Deleted is derived only from a null Entity. ServerVersion is copied as it is, so a
            // version that was read from null as 0 is sent back as 0, not null.
            FolderSync folderSync = new FolderSync
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };

            // For a deleted folder, parent, name and depth keep their defaults, so only key,
            // version and Deleted describe it.
            if (dto.Entity != null)
            {
                folderSync.ParentID = dto.Entity.ParentID;
                folderSync.Name = dto.Entity.Name;
                folderSync.Depth = dto.Entity.Depth;
            }

            return folderSync;
        }

        //  FolderPageData
        //------------------------------------------------------
        public static EntityReference<LocationKey, FolderPageData> ToFolderPageData(FolderPageSync dto)
        {
            // A folder-page entry has no ID of its own: the folder ID and page ID together form
            // the LocationKey. The record carries no ordering, so a live entry always gets Order
            // 0.
            EntityReference<LocationKey, FolderPageData> entityReference = new EntityReference<LocationKey, FolderPageData>
            {
                ID = new LocationKey
                {
                    LocationID = dto.FolderID,
                    PageID = dto.PageID
                },
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new FolderPageData { Order = 0 }
                    : null
            };

            return entityReference;
        }

        public static FolderPageSync ToFolderPageSync(EntityReference<LocationKey, FolderPageData> dto)
        {
            // Only key, version and Deleted travel back; FolderPageSync has no place for Order, so
            // it is dropped.
            FolderPageSync folderPageSync = new FolderPageSync
            {
                FolderID = dto.ID.LocationID,
                PageID = dto.ID.PageID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };

            return folderPageSync;
        }

        //  TagData
        //------------------------------------------------------
        public static EntityReference<Guid, TagData> ToTagData(TagSync dto)
        {
            // Same pattern as folders: a null version becomes 0, and a deleted tag yields a null
            // Entity instead of a TagData.
            EntityReference<Guid, TagData> entityReference = new EntityReference<Guid, TagData>
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new TagData
                    {
                        Name = dto.Name,
                        DisplayColor = dto.DisplayColor
                    }
                    : null
            };

            return entityReference;
        }

        public static TagSync ToTagSync(EntityReference<Guid, TagData> dto)
        {
            TagSync tagSync = new TagSync
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };

            // Name and DisplayColor are sent only for a live tag; a deleted one goes back as key,
            // version and Deleted = true.
            if (dto.Entity != null)
            {
                tagSync.Name = dto.Entity.Name;
                tagSync.DisplayColor = dto.Entity.DisplayColor;
            }

            return tagSync;
        }

        //  TagPageData
        //------------------------------------------------------
        public static EntityReference<LocationKey, TagPageData> ToTagPageData(TagPageSync dto)
        {
            // LocationKey is reused with the tag ID in LocationID, so tag-page and folder-page
            // keys share one shape and differ only in the entity type they wrap. Order is fixed at
            // 0, as for folder pages.
            EntityReference<LocationKey, TagPageData> entityReference = new EntityReference<LocationKey, TagPageData>
            {
                ID = new LocationKey
                {
                    LocationID = dto.TagID,
                    PageID = dto.PageID
                },
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new TagPageData { Order = 0 }
                    : null
            };

            return entityReference;
        }

        public static TagPageSync ToTagPageSync(EntityReference<LocationKey, TagPageData> dto)
        {
            TagPageSync tagPageSync = new TagPageSync
            {
                TagID = dto.ID.LocationID,
                PageID = dto.ID.PageID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };

            return tagPageSync;
        }

        //  LinkData
        //------------------------------------------------------
        public static EntityReference<LinkKey, LinkData> ToLinkData(LinkSync dto)
        {
            // A link is keyed by its site ID and page ID. For a live link, the two helpers below
            // split the one flat record into a site part and a page part; a deleted link gets no
            // entity.
            EntityReference<LinkKey, LinkData> entityReference = new EntityReference<LinkKey, LinkData>
            {
                ID = new LinkKey
                {
                    SiteID = dto.Site_ID,
                    PageID = dto.Page_ID
                },
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new LinkData
                    {
                        Site = ToSiteData(dto),
                        Page = ToPageData(dto)
                    }
                    : null
            };

            return entityReference;
        }

        /// <summary>
        /// Reads only the Site_ prefixed fields and does not look at Deleted, so it builds site
        /// data even from a deleted record.
        /// </summary>
        public static SiteData ToSiteData(LinkSync dto)
        {
            return new SiteData
            {
                Path = dto.Site_Path,
                Description = dto.Site_Description,
                Rating = dto.Site_Rating
            };
        }

        public static PageData ToPageData(LinkSync dto)
        {
            // The expiry and last-click values are assigned directly here, while ToLinkSync sends
            // them back through FromRemote.
            return new PageData
            {
                Path = dto.Page_Path,
                Name = dto.Page_Name,
                Description = dto.Page_Description,
                Rating = dto.Page_Rating,
                DateExpires = dto.Page_Expires,
                DateLastClick = dto.Page_LastClick
            };
        }

        public static LinkKeySync ToLinKeykSync(LinkKey dto)
        {
            return new LinkKeySync()
            {
                PageID = dto.PageID,
                SiteID = dto.SiteID
            };
        }

        public static LinkSync ToLinkSync(EntityReference<LinkKey, LinkData> dto)
        {
            // Key and Deleted are set as in the other reverse mappers; the flat Page_ and Site_
            // fields are filled from the nested parts below.
            LinkSync linkSync = new LinkSync
            {
                Page_ID = dto.ID.PageID,
                Site_ID = dto.ID.SiteID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };

            // Both Entity.Page and Entity.Site are dereferenced without a null check, so a live
            // LinkData passed here needs both parts set.
            if (dto.Entity != null)
            {
                linkSync.Page_Path = dto.Entity.Page.Path;
                linkSync.Page_Name = dto.Entity.Page.Name;
                linkSync.Page_Description = dto.Entity.Page.Description;
                linkSync.Page_Rating = dto.Entity.Page.Rating;

                // Both dates go through FromRemote, which returns the instant in this machine's
                // local time and keeps null as null. For example, 12:00 at offset +00:00 on a
                // machine at +02:00 becomes 14:00.
                linkSync.Page_Expires = FromRemote(dto.Entity.Page.DateExpires);
                linkSync.Page_LastClick = FromRemote(dto.Entity.Page.DateLastClick);

                linkSync.Site_Path = dto.Entity.Site.Path;
                linkSync.Site_Description = dto.Entity.Site.Description;
                linkSync.Site_Rating = dto.Entity.Site.Rating;
            }

            return linkSync;
        }

        //  LinkNoteData
        //------------------------------------------------------
        public static EntityReference<long, LinkNoteData> ToLinkNoteData(LinkNoteSync dto)
        {
            // Link notes use a long ID. The note text is kept only for a live note, and a null
            // version becomes 0.
            EntityReference<long, LinkNoteData> entityReference = new EntityReference<long, LinkNoteData>
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion ?? 0,
                Entity = !dto.Deleted
                    ? new LinkNoteData {Note = dto.Note}
                    : null
            };

            return entityReference;
        }

        public static LinkNoteSync ToLinkNoteSync(EntityReference<long, LinkNoteData> dto)
        {
            LinkNoteSync linkNoteSync = new LinkNoteSync
            {
                ID = dto.ID,
                ServerVersion = dto.ServerVersion,
                Deleted = dto.Entity == null
            };
            // The note text is sent only when the entity exists; a deleted note goes back with
            // just ID, version and Deleted = true.
            if (dto.Entity != null)
            {
                linkNoteSync.Note = dto.Entity.Note;
            }

            return linkNoteSync;
        }


        /// <summary>
        /// A null input gives null. Otherwise the result is LocalDateTime, the same instant in the
        /// local time zone with the offset discarded.
        /// </summary>
        private static DateTime? FromRemote(DateTimeOffset? dateTimeOffset)
        {
            return dateTimeOffset?.LocalDateTime;
        }

        /// <summary>
        /// Each named state maps to the remote member of the same name. A null input, or any value
        /// the switch does not list, falls through to the remote enum's default value.
        /// </summary>
        private static RemoteOnlineState ToRemote(OnlineState? iconOnlineState)
        {
            if (iconOnlineState != null)
            {
                switch (iconOnlineState.Value)
                {
                    case OnlineState.Unknown:
                        return RemoteOnlineState.Unknown;
                    case OnlineState.Online:
                        return RemoteOnlineState.Online;
                    case OnlineState.Offline:
                        return RemoteOnlineState.Offline;
                    case OnlineState.Error:
                        return RemoteOnlineState.Error;
                }
            }

            return default(RemoteOnlineState);
        }

        /// <summary>
        /// Inverse of the mapping above, with the same fallback to default(OnlineState).
        /// </summary>
        private static OnlineState FromRemote(RemoteOnlineState? iconOnlineState)
        {
            if (iconOnlineState != null)
            {
                switch (iconOnlineState.Value)
                {
                    case RemoteOnlineState.Unknown:
                        return OnlineState.Unknown;
                    case RemoteOnlineState.Online:
                        return OnlineState.Online;
                    case RemoteOnlineState.Offline:
                        return OnlineState.Offline;
                    case RemoteOnlineState.Error:
                        return OnlineState.Error;
                }
            }

            return default(OnlineState);
        }

        /// <summary>
        /// Same name-for-name translation for Offline, Warning and Online; any other value gives
        /// default(RemoteIconOnlineState).
        /// </summary>
        private static RemoteIconOnlineState ToRemote(IconOnlineState? iconOnlineState)
        {
            if (iconOnlineState != null)
            {
                switch (iconOnlineState.Value)
                {
                    case IconOnlineState.Offline:
                        return RemoteIconOnlineState.Offline;
                    case IconOnlineState.Warning:
                        return RemoteIconOnlineState.Warning;
                    case IconOnlineState.Online:
                        return RemoteIconOnlineState.Online;
                }
            }

            return default(RemoteIconOnlineState);
        }

        /// <summary>
        /// Inverse icon-state mapping; null or an unlisted value falls back to
        /// default(IconOnlineState).
        /// </summary>
        private static IconOnlineState FromRemote(RemoteIconOnlineState? iconOnlineState)
        {
            if (iconOnlineState != null)
            {
                switch (iconOnlineState.Value)
                {
                    case RemoteIconOnlineState.Offline:
                        return IconOnlineState.Offline;
                    case RemoteIconOnlineState.Warning:
                        return IconOnlineState.Warning;
                    case RemoteIconOnlineState.Online:
                        return IconOnlineState.Online;
                }
            }

            return default(IconOnlineState);
        }
    }
}
