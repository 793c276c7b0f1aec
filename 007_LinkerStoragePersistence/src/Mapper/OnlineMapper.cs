/*
 * Maps per-page online data between table entities and DTOs: page logs, notes, fetched content,
 * icons and meta entries, plus a factory for settings. Most ToDTO methods take the owning ILinkID
 * and pass it to the DTO constructor, since the entities hold only a PageID; icons are keyed by
 * IconPath instead. Create factories set the key columns and DateCreated. UpdateEntity methods
 * copy the data columns, and only the icon version also rewrites its key.
 */
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;
using System;

namespace Linker.Storage.Persistence.Mapper
{
    public static class OnlineMapper
    {
        #region Page Log
        /// <summary>
        /// Carries the entity's DateCreated, EntryType and Entry into the DTO, which is bound to
        /// the given link.
        /// </summary>
        internal static PageLog ToDTO(ILinkID linkUrl, PageLogEntity entity)
        {
            if (entity == null) return null;
            return new PageLog(linkUrl)
            {
                DateCreated = entity.DateCreated,
                Type = entity.EntryType,
                Entry = entity.Entry,
            };
        }

        /// <summary>
        /// Log entries have no UpdateEntity here, so every field is set once, when the entity is
        /// created.
        /// </summary>
        public static PageLogEntity CreateLog(long lngPageID, LogType logType, string logEntry)
        {
            return new PageLogEntity
            {
                PageID = lngPageID,

                EntryType = logType,

                DateCreated = DateTime.Now,
                Entry = logEntry,
            };
        }
        #endregion
        
        #region OnlineNote
        internal static PageNote ToDTO(ILinkID linkUrl, PageNoteEntity entity)
        {
            if (entity == null) return null;
            return new PageNote(linkUrl)
            {
                Note = entity.Note,
            };
        }

        public static PageNoteEntity CreateNote(long lngPageID)
        {
            return new PageNoteEntity
            {
                PageID = lngPageID,
                
                DateCreated = DateTime.Now,
            };
        }

        internal static PageNoteEntity UpdateEntity(PageNote dto, PageNoteEntity entity)
        {
            // An empty note is stored as null, so "" and null both leave the Note column empty.
            entity.Note = string.IsNullOrEmpty(dto.Note) ? null : dto.Note;

            return entity;
        }
        #endregion

        #region Online Content
        internal static OnlineContent ToDTO(ILinkID linkUrl, OnlineContentEntity entity)
        {
            if (entity == null) return null;
            return new OnlineContent(linkUrl)
            {
                ContentHTML = entity.ContentHTML,
                ContentText = entity.ContentText,
            };
        }
        
        public static OnlineContentEntity CreateContent(long lngPageID)
        {
            return new OnlineContentEntity
            {
                PageID = lngPageID,

                DateCreated = DateTime.Now,
            };
        }

        internal static OnlineContentEntity UpdateEntity(OnlineContent dto, OnlineContentEntity entity)
        {
            entity.ContentHTML = dto.ContentHTML;
            entity.ContentText = dto.ContentText;

            return entity;
        }
        #endregion

        #region OnlineIcon
        /// <summary>
        /// This extension method builds the DTO from IconPath alone; no ILinkID is involved.
        /// </summary>
        internal static OnlineIcon ToDTO(this OnlineIconEntity entity)
        {
            if (entity == null) return null;
            return new OnlineIcon(entity.IconPath)
            {
                Image = entity.Image,
            };
        }
        
        public static OnlineIconEntity CreateIcon(string iconPath)
        {
            return new OnlineIconEntity
            {
                IconPath = iconPath,
                
                DateCreated = DateTime.Now,
            };
        }

        /// <summary>
        /// Unlike the other UpdateEntity methods in this class, this one also overwrites the key
        /// IconPath from the DTO.
        /// </summary>
        internal static OnlineIconEntity UpdateEntity(OnlineIcon dto, OnlineIconEntity entity)
        {
            entity.IconPath = dto.IconPath;
            entity.Image = dto.Image;

            return entity;
        }
        #endregion

        #region OnlineMeta
        internal static OnlineMeta ToDTO(ILinkID linkUrl, OnlineMetaEntity entity)
        {
            if (entity == null) return null;
            return new OnlineMeta(linkUrl)
            {
                MetaID = entity.MetaID,
                Type = entity.Type,
                Value = entity.Value,
                DateCreated = entity.DateCreated,
            };
        }

        /// <summary>
        /// A meta row is identified by its PageID together with the MetaID string. Type and Value
        /// are filled later by UpdateEntity.
        /// </summary>
        public static OnlineMetaEntity CreateMeta(long lngPageID, string strMetaID)
        {
            return new OnlineMetaEntity
            {
                PageID = lngPageID,
                MetaID = strMetaID,
                
                DateCreated = DateTime.Now,
            };
        }

        /// <summary>
        /// Only Type and Value change, so MetaID, PageID and DateCreated keep their creation
        /// values.
        /// </summary>
        internal static OnlineMetaEntity UpdateEntity(OnlineMeta dto, OnlineMetaEntity entity)
        {
            entity.Type = dto.Type;
            entity.Value = dto.Value;

            return entity;
        }
        #endregion

        #region Setting
        /// <summary>
        /// A setting is identified by Type and Name, and no value is assigned at creation.
        /// </summary>
        public static SettingEntity CreateSetting(string strType, string strName)
        {
            return new SettingEntity
            {
                Type = strType,
                Name = strName,

                DateCreated = DateTime.Now,
            };
        }
        #endregion
    }
}
