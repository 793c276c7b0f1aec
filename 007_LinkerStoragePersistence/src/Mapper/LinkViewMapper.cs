/*
 * Turns rows from the note, content and link-list views into composite DTOs. Each DTO is
 * constructed with the view row itself and then given its display fields. One LinkViewView row can
 * also yield a Tag through ToTag and a LinkViewFolder through ToViewFolder. Each of those returns
 * null when the row carries no tag or folder.
 */
using System.Drawing;

using WelmeLio.Core.WEB.Common.MIMETypes;

using Linker.Storage.Contract.Constant;
using Linker.Storage.Persistence.Model.View;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Composite;
using Linker.Storage.Contract.Interface.Common;

namespace Linker.Storage.Persistence.Mapper
{
    public static class LinkViewMapper
    {
        #region Link Note
        internal static LinkNote ToDTO(LinkNoteView entity)
        {
            if (entity == null) return null;
            return new LinkNote(entity)
            {
                Name = entity.Name,
                Note = entity.Note,
                DateModified = entity.DateModified,
            };
        }
        #endregion

        #region Link Content
        internal static LinkContent ToDTO(LinkContentView entity)
        {
            if (entity == null) return null;
            return new LinkContent(entity)
            {
                OnlineSitePath = entity.OnlineSitePath,
                OnlinePagePath = entity.OnlinePagePath,
                Name = entity.Name,
                ContentHTML = entity.ContentHTML,
                ContentText = entity.ContentText,
            };
        }
        #endregion

        #region Link View
        internal static LinkView ToDTO(LinkViewView entity)
        {
            if (entity == null) return null;
            return new LinkView(entity)
            {
                Name = entity.Name,
                Description = entity.Description,

                HasNote = entity.HasNote,
                HasContent = entity.HasContent,

                Rating = entity.Rating,
                Expires = entity.Expires,
                LastClick = entity.LastClick,

                Created = entity.Created,
                Modified = entity.Modified,

                PageStatus = entity.PageStatus,

                IconStatus = entity.IconStatus,
                IconPath = entity.IconPath,
                LastCheck = entity.LastCheck,
            };
        }
        internal static Tag ToTag(LinkViewView entity)
        {
            // The null-conditional check covers both a null row and a row whose TagID is null.
            if (entity?.TagID == null) return null;
            
            return new Tag
            {
                ID = entity.TagID.Value,
                Name = entity.TagName,

                DisplayColor = entity.TagColor ?? Color.Empty.ToArgb(),
            };
        }
        internal static LinkViewFolder ToViewFolder(LinkViewView entity)
        {
            if (entity == null || entity.FolderID == null) return null;
            // The Home folder is matched before the FolderName check and always gets the fixed
            // name "Home", so it appears even when the view supplies no folder name.
            if (entity.FolderID == KnownFolder.Home)
            {
                return new LinkViewFolder(KnownFolder.Home)
                {
                    Name = "Home",
                };
            }
            // Any other folder without a name in the view yields null, just like a row with no
            // folder.
            if (entity.FolderName == null) return null;
            return new LinkViewFolder(entity.FolderID.Value)
            {
                Name = entity.FolderName,
            };
        }
        #endregion
    }
}
