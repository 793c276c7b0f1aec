/*
 * Holds the settings for a tag selection: the document, a named tag list storage, whether new tags
 * may be created, and the sorted collection of selected tag names. The constructors that take no
 * storage wrap the document's tag storage in a ListStorageNamedCache. The constructors that take
 * no selection create one ordered by StringComparer.Ordinal. FetchTags returns a new TagCollection
 * loaded with every stored tag. MakeTagPath turns the selection into a single '|'-separated string
 * in which each name is prefixed with '#'.
 */
using Linker.Engine.Collections;
using Linker.Engine.Document;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Data.Model.StoreCache;
using System;
using System.Text;

namespace Linker.WPFGUI.Model.DataBind
{
    public class TagSelectParams
        {
        #region Init
        private readonly LinkerDocument _linkerDocument;
            private readonly IListStorageNamed<Guid, Tag> _tagStorage;
            private readonly bool _bAllowNew;
            private readonly SyncableSorted<string> _sortedTagsSelected;

        public TagSelectParams(LinkerDocument linkerDocument, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _tagStorage = new ListStorageNamedCache<Guid, Tag>(_linkerDocument.LinkerStorage.TagStorage);
            _bAllowNew = bAllowNew;
            // Ordinal order is case-sensitive and ignores culture, so "Zeta" sorts before "alpha"
            // because 'Z' (90) is below 'a' (97).
            _sortedTagsSelected = new SyncableSorted<string>(StringComparer.Ordinal);
            }

        public TagSelectParams(LinkerDocument linkerDocument, IListStorageNamed<Guid, Tag> tagStorage, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _tagStorage = tagStorage;
            _bAllowNew = bAllowNew;
            _sortedTagsSelected = new SyncableSorted<string>(StringComparer.Ordinal);
            }

        public TagSelectParams(LinkerDocument linkerDocument, SyncableSorted<string> sortedTagsSelected, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _tagStorage = new ListStorageNamedCache<Guid, Tag>(_linkerDocument.LinkerStorage.TagStorage);
            _bAllowNew = bAllowNew;
            // The caller's collection is used exactly as given, including whatever ordering it was
            // created with.
            _sortedTagsSelected = sortedTagsSelected;
            }

        public TagSelectParams(LinkerDocument linkerDocument, IListStorageNamed<Guid, Tag> tagStorage,SyncableSorted<string> sortedTagsSelected, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _tagStorage = tagStorage;
            _bAllowNew = bAllowNew;
            _sortedTagsSelected = sortedTagsSelected;
            }



            #endregion

        public LinkerDocument Document
            {
                get
                {
                return _linkerDocument;
                }
            }

            public IListStorageNamed<Guid, Tag> TagStorage
            {
                get
                {
                return _tagStorage;
                }
            }

            public bool AllowNew
            {
                get
                {
                return _bAllowNew;
                }
            }

            public SyncableSorted<string> TagsSelected
            {
                get
                {
                return _sortedTagsSelected;
                }
            }

        public TagCollection FetchTags()
            {
            // A new collection is built on each call, so separate callers never share one.
            TagCollection tagCollection = new TagCollection();
            tagCollection.Load(_tagStorage.FetchAll());
            return tagCollection;
            }

        /// <summary>
        /// For example, the selected tags "news" and "work" give "#news|#work"; an empty selection
        /// gives an empty string.
        /// </summary>
        public string MakeTagPath()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string strTag in _sortedTagsSelected)
            {
                // The separator is added before every tag except the first, so the result has no
                // leading or trailing '|'.
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append("#");
                sb.Append(strTag);
            }
            return sb.ToString();
        }
    }
}
