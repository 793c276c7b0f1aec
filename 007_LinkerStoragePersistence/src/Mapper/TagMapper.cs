/*
 * Converts tags between TagEntity and Tag DTOs, and builds TagPageEntity rows that link a tag Guid
 * to a page ID. ToEntity assigns a fresh Guid and DateCreated and then fills the entity through
 * UpdateEntity. UpdateEntity copies only Name and DisplayColor, so an existing tag keeps its
 * identity and creation time.
 */
using System;

using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;

namespace Linker.Storage.Persistence.Mapper
{
    static class TagMapper
    {
        internal static Tag ToDTO(this TagEntity entity)
        {
            if (entity == null) return null;
            return UpdateDTO(entity, new Tag());
        }

        internal static Tag UpdateDTO(TagEntity entity, Tag dto)
        {
            // A null entity yields null rather than the supplied dto.
            if (entity == null) return null;
            dto.ID = entity.ID;
            dto.Name = entity.Name;
            dto.DisplayColor = entity.DisplayColor;
            return dto;
        }

        internal static TagEntity ToEntity(Tag dto)
        {
            var newEntity = new TagEntity
            {
                ID = Guid.NewGuid(),

                DateCreated = DateTime.Now,
            };
            return UpdateEntity(dto, newEntity);
        }

        internal static TagEntity UpdateEntity(Tag dto, TagEntity entity)
        {
            entity.Name = dto.Name;
            entity.DisplayColor = dto.DisplayColor;

            return entity;
        }

        public static TagPageEntity CreateEntity(Guid guidTagID, long lngPageID)
        {
            var newEntity = new TagPageEntity
            {

                DateCreated = DateTime.Now,
            };
            return UpdateEntity(guidTagID, lngPageID, newEntity);
        }

        /// <summary>
        /// Sets both halves of the TagPage key and clears DateDeleted. Reusing a soft-deleted link
        /// row therefore revives it, and its tag stops counting as empty in DeleteEmptyTags.
        /// </summary>
        internal static TagPageEntity UpdateEntity(Guid guidTagID, long lngPageID, TagPageEntity entity)
        {
            entity.TagID = guidTagID;
            entity.PageID = lngPageID;
            entity.DateDeleted = null;

            return entity;
        }
    }
}
