/*
 * Converts version ranges between the active model's VersionSync and storage's BlockVersion in
 * both directions. It also compares the two types and derives a re-read position from their lower
 * bounds.
 */
using System;
using Linker.Online.Model.Sync.Active.Common;
using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Engine.AsyncOperation.OnlineSync.Mapper
{
    public static class VersionMapperActive
    {
        public static VersionSync ToDTO(this BlockVersion domain)
        {
            if (domain == null)
            {
                return null;
            }

            return new VersionSync
            {
                MinServerVersion = domain.MinVersion,
                CheckServerVersion = domain.CheckVersion,
                MaxServerVersion = domain.MaxVersion
            };
        }
        public static BlockVersion ToDomain(this VersionSync dto)
        {
            // Returns null when the record is null or all three versions are unset. Otherwise each
            // missing version becomes 0; for example, Min 5, Check null, Max 9 gives a
            // BlockVersion of 5, 0, 9.
            if (dto?.MinServerVersion == null && dto?.CheckServerVersion == null && dto?.MaxServerVersion == null)
            {
                return null;
            }

            return new BlockVersion
            {
                MinVersion = dto.MinServerVersion ?? 0,
                CheckVersion = dto.CheckServerVersion ?? 0,
                MaxVersion = dto.MaxServerVersion ?? 0,
            };
        }

        /// <summary>
        /// Two nulls are equal and exactly one null is unequal; otherwise Min, Check and Max must
        /// each match through Object.Equals.
        /// </summary>
        public static bool Equals(VersionSync versionSync, BlockVersion blockVersion)
        {
            if (versionSync == null && blockVersion == null)
            {
                return true;
            }
            if (blockVersion == null || versionSync == null)
            {
                return false;
            }

            return Object.Equals(versionSync.MinServerVersion, blockVersion.MinVersion) &&
                   Object.Equals(versionSync.CheckServerVersion, blockVersion.CheckVersion) &&
                   Object.Equals(versionSync.MaxServerVersion, blockVersion.MaxVersion);
        }

        /// <summary>
        /// The read position one below the lower of the two minimum versions, so that range is
        /// read again; 0 when either minimum is missing or 0.
        /// </summary>
        public static ulong RereadVersion(VersionSync versionSync, BlockVersion blockVersion)
        {
            // versionSync must not be null; a null blockVersion counts as minimum 0. For example,
            // minima 10 and 7 give 7, and the method returns 6. When either minimum is 0 or
            // missing, Min yields 0 and the subtraction is skipped, so the ulong cannot wrap.
            ulong minServerVersion = Math.Min(versionSync.MinServerVersion ?? 0, blockVersion?.MinVersion ?? 0);
            return minServerVersion > 0 ? minServerVersion - 1 : 0;
        }
    }
}
