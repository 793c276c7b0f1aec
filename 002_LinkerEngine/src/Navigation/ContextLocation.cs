/*
 * Gives a session one place to reach folders, tags and their link storages, and remembers the
 * folders and tags it has already resolved by path or name. Folder and tag storages are wrapped in
 * caching layers when the context is built. The link, folder-link and tag-link storages, the
 * folder tree navigator and the lookup dictionaries are created on first use. GetFolder and GetTag
 * can create missing items on request, and NewFolderCount and NewTagCount count how many this
 * context made.
 */
using System;
using System.Collections.Generic;
using Linker.Storage.Contract.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.Data.Model.Interfaces.StorageList;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.Data.Model.Structure.Extras;
using WelmeLio.Core.Data.Model.StoreCache;

namespace Linker.Engine.Navigation
{
    public class ContextLocation
    {
        private readonly IWebLynxStorage _linkerStorage;
        private readonly ITreeStorage<Guid, Folder> _treeStorage;
        private readonly IListStorageNamed<Guid, Tag> _tagStorage;

        /// <summary>
        /// These stay null until the matching Check method runs, and the properties below call that
        /// method first, so they should be read through the properties.
        /// </summary>
        private ILinkStorage _linkStorage;
        private IFolderLinkStorage _folderLinkStorage;
        private TreeNavigator<Guid, Folder> _treeNavigator;
        private ITagLinkStorage _tagLinkStorage;

        //
        //  Loaded indexes.
        //
        private Dictionary<string, Folder> _dictFoldersLoaded;
        /// <summary>
        /// A null value records a name that was looked up without create and not found; it is
        /// returned again until a call with create set.
        /// </summary>
        private Dictionary<string, Tag> _dictTagsLoaded;

        /// <summary>
        /// Incremented only when GetFolder or GetTag actually creates an item, and never reset.
        /// </summary>
        private int _newFolderCount;
        private int _newTagCount;


        public ContextLocation(IWebLynxStorage linkerStorage)
        {
            _linkerStorage = linkerStorage;
            // The navigator built in CheckFolderResources walks this cached tree, so folder reads
            // and creations go through the cache.
            _treeStorage = new TreeStorageCache<Guid, Folder>( _linkerStorage.FolderStorage );
            _tagStorage = new ListStorageNamedCache<Guid, Tag>( _linkerStorage.TagStorage );
        }


        public ILinkStorage LinkStorage
        { get 
            {
                CheckLinkResources();
                return _linkStorage;
            } }

        public ITreeStorage<Guid, Folder> FolderStorage
        { get { return _treeStorage; } }


        public IFolderLinkStorage FolderLinkStorage
        { get 
            {
                CheckFolderResources();
                return _folderLinkStorage;
            } }

        public IListStorageNamed<Guid, Tag> TagStorage
        { get { return _tagStorage; } }


        public ITagLinkStorage TagLinkStorage
        { get 
            {
                CheckTagResources();
                return _tagLinkStorage;
            } }


        public int NewFolderCount
        { get { return _newFolderCount; } }

        public int NewTagCount
        { get { return _newTagCount; } }


        public Folder GetFolder( string strPath, bool bCreate )
        {
            Folder folderLocation = null;

            CheckFolderResources();

            // A cached null from an earlier lookup without create is retried only when bCreate is
            // set; otherwise it is returned as is, even if the folder has since been made
            // elsewhere.
            if ( !_dictFoldersLoaded.TryGetValue( strPath, out folderLocation ) || ( bCreate && folderLocation == null ) )
            {
                bool bIsNew;

                folderLocation = _treeNavigator.MoveTo( strPath, bCreate, out bIsNew );

                // The key is strPath exactly as passed in, not a cleaned form of it.
                _dictFoldersLoaded[strPath] = folderLocation;
                if ( bIsNew )
                {
                    _newFolderCount++;
                }
            }

            return folderLocation;
        }


        public Folder GetFolder( Guid guidID )
        {
            Folder folder = null;


            CheckFolderResources();

            // Lookups by ID always go to the navigator, then store the folder in the cache under
            // the path the navigator builds, so a later lookup by that exact path string hits.
            folder = _treeNavigator.MoveTo( guidID );
            string strPath = _treeNavigator.MakePath();
            _dictFoldersLoaded[strPath] = folder;

            return folder;
        }

        public string GetFolderPath( Guid guidID )
        {
            Folder folder = null;

            CheckFolderResources();

            folder = _treeNavigator.MoveTo( guidID );
            string strPath = _treeNavigator.MakePath();
            _dictFoldersLoaded[strPath] = folder;

            return strPath;
        }


        public Tag GetTag( string strName, bool bCreate )
        {
            Tag tag = null;

            CheckTagResources();

            if ( !_dictTagsLoaded.TryGetValue( strName, out tag ) || ( bCreate && tag == null ) )
            {
                tag = _tagStorage.FindItem( strName );
                // A new tag gets a random display color and is added to the cached tag storage
                // straight away.
                if ( bCreate && tag == null )
                {
                    tag = Tag.Create( strName, Shared.DisplayColorCollection.Instance.GetRandomColor() );
                    _tagStorage.AddItem( tag );
                    _newTagCount++;
                }

                _dictTagsLoaded[strName] = tag;
            }

            return tag;
        }


        public Tag GetTag( Guid guidID )
        {
            Tag tag = null;

            CheckTagResources();

            tag = _tagStorage.GetItem( guidID );

            // Caching under the stored name lets a later GetTag by that name reuse this object.
            _dictTagsLoaded[tag.Name] = tag;

            return tag;
        }


        private void CheckLinkResources()
        {
            if ( _linkStorage == null )
            {
                _linkStorage = _linkerStorage.LinkEditStorage;
            }
        }


        private void CheckFolderResources()
        {
            if ( _folderLinkStorage == null )
            {
                _folderLinkStorage = _linkerStorage.LinkFolderStorage;
                // The navigator and the folder dictionary are created together and guarded by the
                // folder-link field, so after this call all three are set; the navigator is rooted
                // at the home folder.
                _treeNavigator = new TreeNavigator<Guid, Folder>( _treeStorage, Folder.CreateHome(), CreateFolder, FolderHelper.CleanFolderPath );

                _dictFoldersLoaded = new Dictionary<string, Folder>();
            }
        }


        private void CheckTagResources()
        {
            if ( _tagLinkStorage == null )
            {
                _tagLinkStorage = _linkerStorage.LinkTagStorage;

                _dictTagsLoaded = new Dictionary<string, Tag>();
            }
        }


        /// <summary>
        /// Passed to the navigator as its factory; it builds a folder whose parent is the
        /// navigator's current location and whose depth is the navigator's current depth.
        /// </summary>
        private Folder CreateFolder( TreeNavigator<Guid, Folder> treeNavigator, string strName )
        {
            Folder folder = Folder.Create( treeNavigator.Location.ID, strName );
            folder.Depth = treeNavigator.Depth;

            return folder;
        }
    }
}
