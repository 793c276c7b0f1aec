/*
 * Holds the settings for choosing a single folder: the document, the folder tree storage, whether
 * new folders are allowed, and the chosen folder path. The two-argument constructor wraps the
 * document's folder storage in a TreeStorageCache. The three-argument constructor uses the storage
 * it is given. Every value assigned to FolderSelected is passed through
 * FolderHelper.CleanFolderPath, so the getter returns the cleaned form rather than the raw value.
 */
using System;
using Linker.Engine.Document;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using Linker.Storage.Contract.Common;
using WelmeLio.Core.Data.Model.StoreCache;

namespace Linker.WPFGUI.Model.DataBind
{
    public class FolderSelectSingleParams
        {
        #region Init
        private readonly LinkerDocument _linkerDocument;
            private readonly ITreeStorage<Guid, Folder> _treeStorage;
            private readonly bool _bAllowNew;
            /// <summary>
            /// Starts as an empty string, not null, so reading FolderSelected before anything is
            /// set returns "".
            /// </summary>
            private string _strTargetFolder = String.Empty;

        public FolderSelectSingleParams(LinkerDocument linkerDocument, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerDocument.LinkerStorage.FolderStorage);
            _bAllowNew = bAllowNew;
            }

        public FolderSelectSingleParams(LinkerDocument linkerDocument, ITreeStorage<Guid, Folder> treeStorage, bool bAllowNew)
            {
            _linkerDocument = linkerDocument;
            _treeStorage = treeStorage;
            _bAllowNew = bAllowNew;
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

        public string FolderSelected
        {
            get
            {
                return _strTargetFolder;
            }
            set
            {
                _strTargetFolder = FolderHelper.CleanFolderPath(value);
            }
        }

        public void FetchFolders(Collection.SelectFolderTree folderTree)
            {
            // Works the same way as FolderSelectMultiParams.FetchFolders: the tree is filled with
            // every folder in the storage, with no merge delegate.
            folderTree.Load(_treeStorage.FetchAll(), null);
            }
        }
}
