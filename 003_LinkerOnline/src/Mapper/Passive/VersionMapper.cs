/*
 * Maps a sync store VersionSpan onto the passive-side BlockVersion, copying the min, check, count
 * and max values; a null span maps to null rather than throwing.
 */
using WelmeLio.Core.IO.SyncStore.Contract.Model;

namespace Linker.Online.Mapper.Passive
{
    public static class VersionMapper
    {
        public static Model.Sync.Passive.Common.BlockVersion ToDomain(this VersionSpan dto)
        {
            if (dto == null) return null;

            return new Model.Sync.Passive.Common.BlockVersion()
            {
                MinVersion = dto.MinVersion,
                CheckVersion = dto.CheckVersion,
                Count = dto.Count,
                MaxVersion = dto.MaxVersion
            };
        }
    }
}
