/*
 * Converts folders between FolderEntity and Folder DTOs, and builds FolderPageEntity rows that
 * join a folder Guid to a page ID. ToDTO and ToEntity create fresh objects and delegate to the
 * UpdateDTO and UpdateEntity overloads. ToEntity alone assigns a new Guid and DateCreated, so
 * updating an existing entity keeps its identity and creation time.
 */
using System;

using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;

namespace Linker.Storage.Persistence.Mapper
{
    static class FolderMapper
    {
        internal static Folder ToDTO(this FolderEntity entity)
        {
            if (entity == null) return null;
            return UpdateDTO(entity, new Folder());
        }

        internal static Folder UpdateDTO(this FolderEntity entity, Folder dto)
        {
            // A null entity yields null rather than the supplied dto.
            if (entity == null) return null;
            dto.ID = entity.ID;
            dto.ParentID = entity.ParentID;
            dto.Name = entity.Name;
            dto.Depth = entity.Depth;
            return dto;
        }

        internal static FolderEntity ToEntity(this Folder dto)
        {
            var newEntity = new FolderEntity
            {
                ID = Guid.NewGuid(),

                DateCreated = DateTime.Now,
            };
            return UpdateEntity(dto, newEntity);
        }

        /// <summary>
        /// Only ParentID, Name and Depth are copied. ID and DateCreated stay as the entity already
        /// has them.
        /// </summary>
        internal static FolderEntity UpdateEntity(this Folder dto, FolderEntity entity)
        {
            entity.ParentID = dto.ParentID;
            entity.Name = dto.Name;
            entity.Depth = dto.Depth;

            return entity;
        }

        public static FolderPageEntity CreateEntity(Guid guidFolderID, long lngPageID)
        {
            var newEntity = new FolderPageEntity
            {
                DateCreated = DateTime.Now,
            };
            return UpdateEntity(guidFolderID, lngPageID, newEntity);
        }

        internal static FolderPageEntity UpdateEntity(Guid guidFolderID, long lngPageID, FolderPageEntity entity)
        {
            entity.FolderID = guidFolderID;
            entity.PageID = lngPageID;
            // DateDeleted is reset to null, so passing a soft-deleted link row through this method
            // makes it live again. That change affects the empty-folder check in
            // RemoveEmptyOperations.
            entity.DateDeleted = null;

            return entity;
        }
    }
}
