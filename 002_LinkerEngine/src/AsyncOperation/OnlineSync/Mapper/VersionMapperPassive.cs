/*
 * Passive-model counterpart of the version mapper: it converts a BlockVersion to a VersionSync and
 * compares the two field by field.
 */
using System;
using Linker.Online.Model.Sync.Passive.Common;
using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Engine.AsyncOperation.OnlineSync.Mapper
{
    public static class VersionMapperPassive
    {
        /// <summary>
        /// A null block maps to a null record; otherwise each of the three versions is copied into
        /// its server-version field.
        /// </summary>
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

        /// <summary>
        /// Both null counts as equal and exactly one null as unequal; otherwise Min, Check and Max
        /// must all match.
        /// </summary>
        public static bool Equals(VersionSync versionSync, BlockVersion blockVersion)
        {
            if (versionSync == null && blockVersion==null)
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
    }
}
