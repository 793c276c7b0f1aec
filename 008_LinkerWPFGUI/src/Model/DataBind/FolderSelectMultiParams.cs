/*
 * Holds the settings for a selection of several folders: the document, the folder tree storage to
 * read, whether new folders may be created, and the sorted collection of selected folder paths.
 * The constructors that take no tree storage wrap the document's folder storage in a
 * TreeStorageCache. The constructors that take no selection start with an empty SyncableSorted.
 * FetchFolders fills a SelectFolderTree from the storage, and MakeFolderPath joins the current
 * selection into one string.
 */
using Linker.Engine.Document;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.StoreCache;
using System;
using System.Text;

namespace Linker.WPFGUI.Model.DataBind
{
    public class FolderSelectMultiParams
        {
        #region Init
            private readonly LinkerDocument _linkerDocument;
            private readonly ITreeStorage<Guid, Folder> _treeStorage;
            private readonly bool _bAllowNew;
            private readonly SyncableSorted<string> _sortedFoldersSelected;

        public FolderSelectMultiParams(LinkerDocument linkerDocument, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            // This reads _linkerDocument.LinkerStorage, so linkerDocument cannot be null for this
            // constructor.
            _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerDocument.LinkerStorage.FolderStorage);
            _bAllowNew = bAllowNew;
            // No comparer is passed here, unlike in TagSelectParams, so the order of the paths
            // follows the collection's default ordering.
            _sortedFoldersSelected = new SyncableSorted<string>();
            }

        public FolderSelectMultiParams(LinkerDocument linkerDocument, ITreeStorage<Guid, Folder> treeStorage, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _treeStorage = treeStorage;
            _bAllowNew = bAllowNew;
            _sortedFoldersSelected = new SyncableSorted<string>();
            }

        public FolderSelectMultiParams(LinkerDocument linkerDocument, SyncableSorted<string> sortedFoldersSelected, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerDocument.LinkerStorage.FolderStorage);
            _bAllowNew = bAllowNew;
            // The caller's collection is stored as the same reference, so selections made through
            // FoldersSelected also show up in the caller's instance.
            _sortedFoldersSelected = sortedFoldersSelected;
            }

        public FolderSelectMultiParams(LinkerDocument linkerDocument, ITreeStorage<Guid, Folder> treeStorage,SyncableSorted<string> sortedFoldersSelected, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _treeStorage = treeStorage;
            _bAllowNew = bAllowNew;
            _sortedFoldersSelected = sortedFoldersSelected;
            }



            #endregion

        public LinkerDocument Document
            {
                get
                {
                return _linkerDocument;
                }
            }

            public ITreeStorage<Guid, Folder> TreeStorage
            {
                get
                {
                return _treeStorage;
                }
            }

            public bool AllowNew
            {
                get
                {
                return _bAllowNew;
                }
            }

            public SyncableSorted<string> FoldersSelected
            {
                get
                {
                return _sortedFoldersSelected;
                }
            }

        public void FetchFolders(Collection.SelectFolderTree folderTree)
            {
            // Loads every folder the storage returns, passing the same null second argument that
            // FolderSource uses for a full reload.
            folderTree.Load(_treeStorage.FetchAll(), null);
            }

        /// <summary>
        /// Joins the selected paths in the collection's order with '|' between them; for example,
        /// "A" and "B/C" give "A|B/C", and an empty selection gives an empty string.
        /// </summary>
        public string MakeFolderPath()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string strFolder in _sortedFoldersSelected)
            {
                // The separator is added before every path except the first, so the result has no
                // leading or trailing '|'.
                if (sb.Length > 0)
                {
                    sb.Append("|");
                }
                sb.Append(strFolder);
            }
            return sb.ToString();
        }
    }
}
