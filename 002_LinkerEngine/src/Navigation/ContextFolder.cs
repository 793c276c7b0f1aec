/*
 * Resolves folder IDs to folder path strings over a cached folder tree and hands out the storage's
 * folder-link storage. The folder tree is wrapped in a TreeStorageCache when the object is built.
 * The link storage and the TreeNavigator are created together on first use of FolderLinkStorage or
 * GetFolderPath. Each path is worked out once per ID by moving the navigator to that ID, and is
 * then memoized in a dictionary.
 */
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Model.StoreCache;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.Engine.Navigation
{
   public class ContextFolder
   {
      #region Property declarations

      private readonly IWebLynxStorage _linkerStorage;
      private readonly ITreeStorage<Guid, Folder> _treeStorage;

      /// <summary>
      /// Created lazily, together with _treeNavigator, by CheckFolderResources; a null value here
      /// is the only sign that neither has been created yet.
      /// </summary>
      private IFolderLinkStorage _folderLinkStorage;
      private TreeNavigator<Guid, Folder> _treeNavigator;

      /// <summary>
      /// Memo of folder ID to path, filled by GetFolderPath; no member of this class removes
      /// entries, so the first path computed for an ID is returned on every later call.
      /// </summary>
      private readonly Dictionary<Guid, string> _dictFolderCache = new Dictionary<Guid, string>();

      #endregion Property declarations

      #region Constructors ...

      public ContextFolder(IWebLynxStorage linkerStorage)
      {
         _linkerStorage = linkerStorage;
         // The one cache built here backs both the FolderStorage property and the navigator, so
         // both read through the same cached tree.
         _treeStorage = new TreeStorageCache<Guid, Folder>(_linkerStorage.FolderStorage);
      }

      #endregion Constructors ...

      #region Property defintions ...

      public ITreeStorage<Guid, Folder> FolderStorage
      {
         get
         {
            return _treeStorage;
         }
      }

      public IFolderLinkStorage FolderLinkStorage
      {
         get
         {
            this.CheckFolderResources();
            return _folderLinkStorage;
         }
      }

      #endregion Property defintions ...

      #region Method definitions ...

      /// <summary>
      /// Returns the memoized path when there is one; otherwise it moves the shared navigator to
      /// the ID, asks it to build the path, and stores the result. A cache miss therefore leaves
      /// the navigator positioned at that folder.
      /// </summary>
      public string GetFolderPath(Guid guidID)
      {
         this.CheckFolderResources();

         if (_dictFolderCache.TryGetValue(guidID, out string strFolderPath))
         {
            return strFolderPath;
         }

         _treeNavigator.MoveTo(guidID);
         strFolderPath = _treeNavigator.MakePath();
         _dictFolderCache[guidID] = strFolderPath;

         return strFolderPath;
      }

      /// <summary>
      /// Uses the null link storage as a one-time flag, and roots the new navigator at
      /// Folder.CreateHome().
      /// </summary>
      private void CheckFolderResources()
      {
         if (_folderLinkStorage == null)
         {
            _folderLinkStorage = _linkerStorage.LinkFolderStorage;
            _treeNavigator = new TreeNavigator<Guid, Folder>(_treeStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath);
         }
      }

      /// <summary>
      /// Factory callback passed to the navigator: it builds a folder named strName whose parent is
      /// the navigator's current location, and copies the navigator's current depth onto it.
      /// </summary>
      private Folder CreateFolder(TreeNavigator<Guid, Folder> treeNavigator, string strName)
      {
         Folder treeFolder = Folder.Create(treeNavigator.Location.ID, strName);
         treeFolder.Depth = treeNavigator.Depth;
         return treeFolder;
      }

      #endregion Method definitions ...
   }
}
