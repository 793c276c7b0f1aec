/*
 * Builds export records (LinkEx) for stored links. It reads the link itself and, on request, its
 * folder paths, tag names and note, all from sub-storages of one IWebLynxStorage. Each sub-storage
 * is fetched from that root the first time a property asks for it and then kept. Folder paths are
 * cached by folder ID for the life of the instance, so links that share a folder cause a single
 * path lookup. Both GetLinkEx overloads end in the same assembly step, and the helper getters can
 * also be called on their own.
 */
namespace Linker.Engine.Exchange.Export.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using WelmeLio.Core.WEB.Common;
    using Linker.Engine.Exchange.Export.Interfaces;
    using Linker.Engine.Exchange.Model;
    using Linker.Engine.Helper;
    using Linker.Storage.Contract.Interface.Common;
    using Linker.Storage.Contract.Interface.Storage;
    using Linker.Storage.Contract.Interface.Storage.Location;
    using Linker.Storage.Contract.Interface.Storage.Relation;
    using Linker.Storage.Contract.Model;
    
    public class ExtractSource : IExtractSource
    {

        private readonly IWebLynxStorage _linkerStorage;

        private ILinkStorage _linkEditStorage;
        private ITagLinkStorage _tagLinkStorage;
        private IFolderLinkStorage _folderLinkStorage;
        private IFolderStorage _folderStorage;

        /// <summary>
        /// Maps folder ID to its slash-joined path. GetFolderPath creates it on first use and never
        /// clears it, so a folder renamed later keeps its old path within one instance.
        /// </summary>
        private Dictionary<Guid, string> _dictFolderPaths;

        public ExtractSource(IWebLynxStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
        }

        /// <summary>
        /// Takes the link storage from the root on first access; the other three properties follow
        /// the same pattern.
        /// </summary>
        private ILinkStorage EditLinkStorage
        {
            get
            {
                if (null == _linkEditStorage)
                {
                    _linkEditStorage = _linkerStorage.LinkEditStorage;
                }
                return _linkEditStorage;
            }
        }

        private ITagLinkStorage TagLinkStorage
        {
            get
            {
                if (null == _tagLinkStorage)
                {
                    _tagLinkStorage = _linkerStorage.LinkTagStorage;
                }
                return _tagLinkStorage;
            }
        }

        private IFolderLinkStorage FolderLinkStorage
        {
            get
            {
                if (null == _folderLinkStorage)
                {
                    _folderLinkStorage = _linkerStorage.LinkFolderStorage;
                }
                return _folderLinkStorage;
            }
        }

        private IFolderStorage FolderStorage
        {
            get
            {
                if (null == _folderStorage)
                {
                    _folderStorage = _linkerStorage.FolderStorage;
                }

                return _folderStorage;
            }
        }

        /// <summary>
        /// Loads the link by ID and delegates; if OpenLink returns null, the result is null.
        /// </summary>
        public LinkEx GetLinkEx(ILinkID linkID, bool includeFolders, bool includeTags, bool includeNotes)
        {
            LinkEdit linkEdit = EditLinkStorage.OpenLink(linkID);
            return GetLinkEx(linkEdit, includeFolders, includeTags, includeNotes);
        }

        /// <summary>
        /// Returns null when linkEdit is null. Otherwise it seeds the record with the URL, copies
        /// the link's own fields, then adds the optional parts.
        /// </summary>
        public LinkEx GetLinkEx(LinkEdit linkEdit, bool includeFolders, bool includeTags, bool includeNotes)
        {
            LinkEx linkEx = null;
            if (null != linkEdit)
            {

                linkEx = new LinkEx(linkEdit.URL);
                linkEx.ImportLink(linkEdit);

                if (includeFolders)
                {
                    linkEx.Folders.Add(GetFolders(linkEdit));
                }

                if (includeTags)
                {
                    linkEx.Tags.Add(GetTags(linkEdit));
                }

                if (includeNotes)
                {
                    string strNote = GetNote(linkEdit);
                    // GetNote returns an empty string when no note exists, so a missing or empty
                    // note adds no PageNote entry.
                    if (!string.IsNullOrEmpty(strNote))
                    {
                        linkEx.MetaData.SetValue(MetaID.PageNote, strNote);
                    }
                }
            }

            return linkEx;
        }

        /// <summary>
        /// Maps each tag fetched for the page to its name.
        /// </summary>
        public IEnumerable<string> GetTags(ILinkID linkEdit)
        {
            IEnumerable<Tag> tags = TagLinkStorage.FetchTags(linkEdit.PageID);
            return tags.Select(tag => tag.Name);
        }

        /// <summary>
        /// Select is deferred, so GetFolderPath, and any storage lookup it triggers, runs only when
        /// the returned sequence is enumerated.
        /// </summary>
        public IEnumerable<string> GetFolders(ILinkID linkEdit)
        {
            IEnumerable<Folder> folders = FolderLinkStorage.FetchFolders(linkEdit.PageID);
            return folders.Select(GetFolderPath);
        }

        /// <summary>
        /// Returns the note text, or an empty string when the storage holds no note.
        /// </summary>
        public string GetNote(ILinkID linkEdit)
        {
            PageNote note = EditLinkStorage.FetchNote(linkEdit);
            if (null != note)
            {
                return note.Note;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the stored HTML content, or an empty string when none is stored.
        /// </summary>
        public string GetContent(ILinkID linkEdit)
        {
            OnlineContent content = EditLinkStorage.FetchContent(linkEdit);
            if (null != content)
            {
                return content.ContentHTML;
            }

            return string.Empty;
        }

        private string GetFolderPath(Folder folderPath)
        {
            string strFolderPath = string.Empty;

            if (null == _dictFolderPaths)
            {
                _dictFolderPaths = new Dictionary<Guid, string>();
            }

            // Only a cache miss builds the path; the result is stored under the folder ID even
            // when it is an empty string.
            if (!_dictFolderPaths.TryGetValue(folderPath.ID, out strFolderPath))
            {
                strFolderPath = BuildPath(folderPath);
                _dictFolderPaths.Add(folderPath.ID, strFolderPath);
            }

            return strFolderPath;
        }

        /// <summary>
        /// Joins the names of the folders from FetchPath with '/', in the order returned. For
        /// example, folders Work then Tools give "Work/Tools", and an empty path gives "".
        /// </summary>
        private string BuildPath(Folder folderPath)
        {
            StringBuilder sbBuilder = new StringBuilder();
            IEnumerable<Folder> lstPath = FolderStorage.FetchPath(folderPath.ID);
            foreach (Folder folder in lstPath)
            {
                // Puts a separator only between names, never before the first.
                if (sbBuilder.Length > 0)
                {
                    sbBuilder.Append('/');
                }
                sbBuilder.Append(folder.Name);
            }

            return sbBuilder.ToString();
        }

    }

}
