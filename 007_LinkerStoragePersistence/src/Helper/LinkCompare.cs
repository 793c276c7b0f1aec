using System;
using Linker.Storage.Contract.Model.LinkEditParts;
using Linker.Storage.Persistence.Model.Table;

namespace Linker.Storage.Persistence.Helper
{
    /// <summary>
    /// Tells whether a stored row differs from the edited link part in the fields LinkMapper writes
    /// </summary>
    public static class LinkCompare
    {
        /// <summary>
        /// True when path, description or rating differ
        /// </summary>
        public static bool NeedsUpdate(SiteLE dto, SiteEntity entity)
        {
            return dto.ID != entity.ID ||
                   !string.Equals(dto.Path, entity.Path, StringComparison.Ordinal) ||
                   !string.Equals(dto.Description, entity.Description, StringComparison.Ordinal) ||
                   dto.Rating != entity.Rating;
        }

        /// <summary>
        /// True when name, description, rating, expiry or last click differ
        /// </summary>
        public static bool NeedsUpdate(PageLE dto, PageEntity entity)
        {
            return !string.Equals(dto.Name, entity.Name, StringComparison.Ordinal) ||
                   !string.Equals(dto.Description, entity.Description, StringComparison.Ordinal) ||
                   dto.Rating != entity.Rating ||
                   dto.DateExpires != entity.DateExpires ||
                   dto.DateLastClick != entity.DateLastClick;
        }

        /// <summary>
        /// True when status, URL, name, icon status or icon path differ
        /// </summary>
        public static bool NeedsUpdate(SiteOnlineLE dto, SiteOnlineEntity entity)
        {
            return dto.OnlineStatus != entity.OnlineStatus ||
                   !string.Equals(dto.URL, entity.URL, StringComparison.Ordinal) ||
                   !string.Equals(dto.Name, entity.Name, StringComparison.Ordinal) ||
                   dto.IconStatus != entity.IconStatus ||
                   !string.Equals(dto.IconPath, entity.IconPath, StringComparison.Ordinal);
        }
    }
}
