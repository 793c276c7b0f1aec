/*
 * Acts as the single entry point to link, folder, tag, icon and settings storage, which all share
 * one scope connection. Each storage property builds its object on first access and returns that
 * same instance afterwards. The link-check methods forward to a private LinkIDStorage. Factory
 * methods create new list-view fetch and update objects on each call, while Clone and CreateSync
 * build on a cloned connection instead. Disposal only sets a flag, and once it is set, property
 * access and the factory methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Persistance.CRM.Interface;
using Linker.Storage.Contract.Constant;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Storage.ListView;
using Linker.Storage.Contract.Interface.Storage.Location;
using Linker.Storage.Contract.Interface.Storage.Relation;
using Linker.Storage.Contract.Interface.Storage.Batch;
using Linker.Storage.Contract.Interface.Storage.Other;
using Linker.Storage.Contract.Interface.Sync;
using Linker.Storage.Contract.Model;
using Linker.Storage.Contract.Model.Parameter;
using Linker.Storage.Contract.Structure;
using Linker.Storage.Persistence.Macro;
using Linker.Storage.Persistence.Storage.LinkView.Fetch;
using Linker.Storage.Persistence.Storage.LinkView.Update;
using Linker.Storage.Persistence.Storage.ListDelta;
using WelmeLio.Core.Data.Model.Interfaces.StorageDelta;
using Linker.Storage.Persistence.Storage.Location;
using Linker.Storage.Persistence.Storage.Relation;
using Linker.Storage.Persistence.Storage.Batch;
using Linker.Storage.Persistence.Storage.Other;
using Linker.Storage.Persistence.Sync;

namespace Linker.Storage.Persistence.Storage
{
    public class WebLynxStorage :
        IWebLynxStorage, IDisposable
    {
        /// <summary>
        /// Set by DisposeObject; read by Disposed and ThrowIfDisposed.
        /// </summary>
        private bool _bDisposed;
        private readonly IScopeConnection _scopeConnection;

        /// <summary>
        /// Keeps the connection as given; nothing is opened or cloned here, and the storage objects
        /// are created later on demand.
        /// </summary>
        public WebLynxStorage(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }
        /// <summary>
        /// Explicit disposal runs DisposeObject with true and suppresses the finalizer, which
        /// otherwise calls it with false.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The flag is set on every call, so calling this a second time only sets it again.
        /// Subclasses can override this to add cleanup.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
            }

            _bDisposed = true;
        }
        protected bool Disposed
        {
            get { return _bDisposed; }
        }
        /// <summary>
        /// Called at the start of each storage getter and factory method. The forwarding link-check
        /// methods get the check through the LinkIDStorage getter, while Clone, CreateSync and the
        /// cleanup methods have none.
        /// </summary>
        protected void ThrowIfDisposed()
        {
            if (_bDisposed)
                throw new ObjectDisposedException(GetType().FullName);
        }
        ~WebLynxStorage()
        {
            DisposeObject(false);
        }
        /// <summary>
        /// The copy gets its own cloned connection and fresh, empty storage caches, so it shares
        /// nothing cached here. It does not check disposal.
        /// </summary>
        public IWebLynxStorage Clone()
        {
            return new WebLynxStorage(_scopeConnection.Clone());
        }

        /// <summary>
        /// The sync object also runs on a cloned connection, not on this instance's.
        /// </summary>
        public IWebLynxSync CreateSync()
        {
            return new WebLynxSync(_scopeConnection.Clone());
        }
        /// <summary>
        /// Created on first access and cached in _folderStorage, so every later get returns that
        /// instance; every get throws once this object is disposed. The other storage properties
        /// follow the same pattern.
        /// </summary>
        public IFolderStorage FolderStorage
        {
            get
            {
                ThrowIfDisposed();
                return _folderStorage ?? (_folderStorage = new FolderStorage(_scopeConnection));
            }
        } private IFolderStorage _folderStorage;

        public ITagStorage TagStorage
        {
            get
            {
                ThrowIfDisposed();
                return _tagStorage ?? (_tagStorage = new TagStorage(_scopeConnection));
            }
        } private ITagStorage _tagStorage;

        public ISettingStorage SettingsStorage
        {
            get
            {
                ThrowIfDisposed();
                return _settingsStorage ?? (_settingsStorage = new SettingStorage(_scopeConnection));
            }
        } private ISettingStorage _settingsStorage;

        public IAutoFilerStorage AutoFilerStorage
        {
            get
            {
                ThrowIfDisposed();
                return _autoFilerStorage ?? (_autoFilerStorage = new AutoFilerStorage(_scopeConnection));
            }
        } private IAutoFilerStorage _autoFilerStorage;

        public ILinkStorage LinkEditStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkEditStorage ?? (_linkEditStorage = new LinkStorage(_scopeConnection));
            }
        } private ILinkStorage _linkEditStorage;

        public ILinkListTagStorage LinkListTagStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkListTagStorage ?? (_linkListTagStorage = new LinkListTagStorage(_scopeConnection));
            }
        } private ILinkListTagStorage _linkListTagStorage;

        public ILinkListNoteStorage LinkListNoteStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkListNoteStorage ?? (_linkListNoteStorage = new LinkListNoteStorage(_scopeConnection));
            }
        } private ILinkListNoteStorage _linkListNoteStorage;

        public ILinkListContentStorage LinkListContentStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkListContentStorage ?? (_linkListContentStorage = new LinkListContentStorage(_scopeConnection));
            }
        } private ILinkListContentStorage _linkListContentStorage;

        public IIconStorage IconStorage
        {
            get
            {
                ThrowIfDisposed();
                return _iconStorage ?? (_iconStorage = new IconStorage(_scopeConnection));
            }
        } private IIconStorage _iconStorage;

        public IFolderLinkStorage LinkFolderStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkFolderStorage ?? (_linkFolderStorage = new FolderLinkStorage(_scopeConnection));
            }
        } private IFolderLinkStorage _linkFolderStorage;

        public ITagLinkStorage LinkTagStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkTagStorage ?? (_linkTagStorage = new TagLinkStorage(_scopeConnection));
            }
        } private ITagLinkStorage _linkTagStorage;

        /// <summary>
        /// Exposes a Guid-keyed delta list of tags, built and cached the same way as the storage
        /// properties; FolderFetch does the same for folders.
        /// </summary>
        public IListDeltaStorage<Guid, Tag> TagFetch
        {
            get
            {
                ThrowIfDisposed();
                return _tagFetch ?? (_tagFetch = new TagFetch(_scopeConnection));
            }
        } private IListDeltaStorage<Guid, Tag> _tagFetch;

        public IListDeltaStorage<Guid, Folder> FolderFetch
        {
            get
            {
                ThrowIfDisposed();
                return _folderFetch ?? (_folderFetch = new FolderFetch(_scopeConnection));
            }
        } private IListDeltaStorage<Guid, Folder> _folderFetch;

        /// <summary>
        /// Private, so outside code reaches it only through the link-check methods below; through
        /// this getter those methods also throw after disposal.
        /// </summary>
        private LinkIDStorage LinkIDStorage
        {
            get
            {
                ThrowIfDisposed();
                return _linkIDStorage ?? (_linkIDStorage = new LinkIDStorage(_scopeConnection));
            }
        } private LinkIDStorage _linkIDStorage;

        /// <summary>
        /// Updates the link's click record first, then writes a LinkClicked log entry through
        /// LinkEditStorage, both on the shared connection.
        /// </summary>
        public void LinkClicked(
            ILinkIDEquate linkID)
        {
            LinkIDStorage.UpdateLinkClicked(linkID);
            LinkEditStorage.AddLog(linkID, LogType.LinkClicked, "Link Clicked");
        }

        public IEnumerable<LinkURL> FetchSiteIconLinks(
            string iconPath)
        {
            return LinkIDStorage.FetchSiteIconLinks(iconPath);
        }

        public IEnumerable<LinkURL> GetUncheckedLinks()
        {
            return LinkIDStorage.GetUncheckedLinks();
        }
        public IEnumerable<LinkURL> GetUncheckedFolderLinks(
            Guid guidFolderID,
            bool bInvalid)
        {
            return LinkIDStorage.GetUncheckedFolderLinks(guidFolderID, bInvalid);
        }

        public IEnumerable<LinkURL> GetLinksToCheck(
            TimeSpan spanWindow)
        {
            return LinkIDStorage.GetLinksToCheck(spanWindow);
        }
        public DateTime? GetOldestCheck()
        {
            return LinkIDStorage.GetOldestCheck();
        }
        /// <summary>
        /// Forwards the given links to SetCheckLock, and ResetLoadingStatus releases a single link
        /// through ResetCheckLock.
        /// </summary>
        public void SetLoadingStatus(
            IEnumerable<LinkURL> enumLinks)
        {
            LinkIDStorage.SetCheckLock(enumLinks);
        }
        public void ResetLoadingStatus(
            ILinkIDEquate linkID)
        {
            LinkIDStorage.ResetCheckLock(linkID);
        }

        /// <summary>
        /// A null folder is passed on as Guid.Empty, and each call builds a new fetch object on the
        /// shared connection.
        /// </summary>
        public ILinkViewFetch CreateLinkViewFetchFolder(
            Folder foldenOpen,
            ListFilterQP listFilter)
        {
            ThrowIfDisposed();
            Guid guidFolderID = (foldenOpen == null) ? Guid.Empty : foldenOpen.ID;

            return new LinkViewFetchFolder(_scopeConnection, listFilter, guidFolderID);
        }

        public ILinkViewFetch CreateLinkViewFetchTags(
            IEnumerable<Tag> tagsOpen,
            ListFilterQP listFilter)
        {
            ThrowIfDisposed();
            return new LinkViewFetchTags(_scopeConnection, listFilter, tagsOpen);
        }

        public ILinkViewFetch CreateLinkViewFetchOpen(
            OpenType viewType,
            ListFilterQP listFilter)
        {
            ThrowIfDisposed();
            return new LinkViewFetchOpen(_scopeConnection, listFilter, viewType);
        }

        public ILinkViewFetch CreateLinkViewFetchConstruct(
            ListFilterQP listFilter)
        {
            ThrowIfDisposed();
            return new LinkViewFetchConstruct(_scopeConnection, listFilter);
        }

        public ILinkViewUpdate CreateLinkViewUpdateOpen(
            OpenType viewType)
        {
            ThrowIfDisposed();
            return new LinkViewUpdateOpen(_scopeConnection, viewType);
        }

        /// <summary>
        /// Applies the same null-to-Guid.Empty rule as CreateLinkViewFetchFolder.
        /// </summary>
        public ILinkViewUpdate CreateLinkViewUpdateFolder(
            Folder foldenOpen)
        {
            ThrowIfDisposed();
            Guid guidFolderID = (foldenOpen == null) ? Guid.Empty : foldenOpen.ID;

            return new LinkViewUpdateFolder(_scopeConnection, guidFolderID);
        }

        /// <summary>
        /// Only the tag IDs are passed on. Select is deferred, so enumTags is read only when the
        /// update object enumerates the IDs, and a null enumTags throws ArgumentNullException here.
        /// </summary>
        public ILinkViewUpdate CreateLinkViewUpdateTags(
            IEnumerable<Tag> enumTags)
        {
            ThrowIfDisposed();
            return new LinkViewUpdateTag(_scopeConnection, enumTags.Select(o => o.ID));
        }

        public ILinkViewUpdate CreateLinkViewUpdateConstruct()
        {
            ThrowIfDisposed();
            return new LinkViewUpdateConstruct(_scopeConnection);
        }


        /// <summary>
        /// Returns the connection's lock scope, unlike the folder store's EnterLargeUpdate, which
        /// uses EnterUpdate; dispose it to release the lock.
        /// </summary>
        public IDisposable EnterLargeLinkUpdate()
        {
            ThrowIfDisposed();
            return _scopeConnection.EnterLock();
        }

        public int RemoveEmptyFolders()
        {
            return RemoveEmptyOperations.DeleteEmptyFolders(_scopeConnection);
        }

        public int RemoveEmptyTags()
        {
            return RemoveEmptyOperations.DeleteEmptyTags(_scopeConnection);
        }

        /// <summary>
        /// Deletes orphaned folders before orphaned folder links, on the same connection.
        /// </summary>
        public void CleanOrphanedFolders()
        {
            DatabaseOperations.DeleteOrphaned_Folders(_scopeConnection);
            DatabaseOperations.DeleteOrphaned_FolderLinks(_scopeConnection);
        }

        /// <summary>
        /// Cleans only tag links; unlike the folder variant, it has no orphaned-tag step.
        /// </summary>
        public void CleanOrphanedTags()
        {
            DatabaseOperations.DeleteOrphaned_TagLinks(_scopeConnection);
        }
        /// <summary>
        /// CleanState runs on every call. The removal steps run only when isSyncing is false, in
        /// this order: deleted rows, then orphaned folders, folder links, tag links and finally
        /// links.
        /// </summary>
        public void CleanOrphanedData(
            bool isSyncing)
        {
            DatabaseOperations.CleanState(_scopeConnection);

            if (!isSyncing)
            {
                DatabaseOperations.RemoveDeleted(_scopeConnection);
                DatabaseOperations.RemoveOrphaned_Folders(_scopeConnection);
                DatabaseOperations.RemoveOrphaned_FolderLinks(_scopeConnection);
                DatabaseOperations.RemoveOrphaned_TagLinks(_scopeConnection);
                DatabaseOperations.RemoveOrphaned_Link(_scopeConnection);
            }
        }
    }
}
