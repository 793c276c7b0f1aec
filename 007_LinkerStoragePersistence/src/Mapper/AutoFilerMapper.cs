/*
 * Copies ID and Name between AutoFilerEntity rows and AutoFilerRef DTOs. ToEntity creates a new
 * entity with a fresh Guid and DateCreated and then fills it through UpdateEntity. UpdateEntity
 * copies only Name, so an existing entity's ID and DateCreated are never touched.
 */
using System;

using Linker.Storage.Contract.Model;
using Linker.Storage.Persistence.Model.Table;

namespace Linker.Storage.Persistence.Mapper
{
    static class AutoFilerMapper
    {
        internal static AutoFilerRef ToDTO(AutoFilerEntity entity)
        {
            if (entity == null) return null;
            return UpdateDTO(entity, new AutoFilerRef());
        }

        internal static AutoFilerRef UpdateDTO(AutoFilerEntity entity, AutoFilerRef dto)
        {
            // A null entity returns null, not the dto that was passed in, so callers must use the
            // return value.
            if (entity == null) return null;
            dto.ID = entity.ID;
            dto.Name = entity.Name;
            return dto;
        }

        internal static AutoFilerEntity ToEntity(AutoFilerRef dto)
        {
            var newEntity = new AutoFilerEntity
            {
                ID = Guid.NewGuid(),

                DateCreated = DateTime.Now,
            };
            return UpdateEntity(dto, newEntity);
        }

        internal static AutoFilerEntity UpdateEntity(AutoFilerRef dto, AutoFilerEntity entity)
        {
            entity.Name = dto.Name;

            return entity;
        }
    }
}
