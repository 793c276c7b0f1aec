using Linker.Storage.Contract.Interface.Sync;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Persistence.Macro;
using WelmeLio.Core.Data.Persistance.CRM.Interface;

namespace Linker.Storage.Persistence.Sync
{
    /// <summary>
    /// The sync storages of a document on their own scope connection, which this object owns
    /// </summary>
    public class WebLynxSync : IWebLynxSync
    {
        #region Members

        readonly IScopeConnection _scopeConnection;
        bool _bDisposed;

        #endregion

        #region Constructor

        public WebLynxSync(IScopeConnection scopeConnection)
        {
            _scopeConnection = scopeConnection;
        }

        #endregion

        #region IWebLynxSync

        /// <summary>
        /// A sync object on a new connection to the same document
        /// </summary>
        public IWebLynxSync Clone()
        {
            return new WebLynxSync(_scopeConnection.Clone());
        }

        public ISummaryStorage SummaryStorage => _summaryStorage ?? (_summaryStorage = new SummarySyncStorage(_scopeConnection));
        ISummaryStorage _summaryStorage;

        public ITagStorage TagStorage => _tagStorage ?? (_tagStorage = new TagSyncStorage(_scopeConnection));
        ITagStorage _tagStorage;

        public IFolderStorage FolderStorage => _folderStorage ?? (_folderStorage = new FolderSyncStorage(_scopeConnection));
        IFolderStorage _folderStorage;

        public ITagPageStorage TagPageStorage => _tagPageStorage ?? (_tagPageStorage = new TagPageSyncStorage(_scopeConnection));
        ITagPageStorage _tagPageStorage;

        public IFolderPageStorage FolderPageStorage => _folderPageStorage ?? (_folderPageStorage = new FolderPageSyncStorage(_scopeConnection));
        IFolderPageStorage _folderPageStorage;

        public ILinkStorage LinkStorage => _linkStorage ?? (_linkStorage = new LinkSyncStorage(_scopeConnection));
        ILinkStorage _linkStorage;

        public ILinkNoteStorage LinkNoteStorage => _linkNoteStorage ?? (_linkNoteStorage = new LinkNoteSyncStorage(_scopeConnection));
        ILinkNoteStorage _linkNoteStorage;

        /// <summary>
        /// Soft-deletes folders without a live parent, then folder links without a live page or folder
        /// </summary>
        public void CleanOrphanedFolders()
        {
            DatabaseOperations.DeleteOrphaned_Folders(_scopeConnection);
            DatabaseOperations.DeleteOrphaned_FolderLinks(_scopeConnection);
        }

        /// <summary>
        /// Soft-deletes tag links without a live page or tag
        /// </summary>
        public void CleanOrphanedTags()
        {
            DatabaseOperations.DeleteOrphaned_TagLinks(_scopeConnection);
        }

        /// <summary>
        /// Deletes notes of pages no longer live (as NULL notes, so the delete is synced) and removes
        /// the other rows left without a page
        /// </summary>
        public void CleanOrphanedLinks()
        {
            DatabaseOperations.DeleteOrphaned_LinkNotes(_scopeConnection);
            DatabaseOperations.RemoveOrphaned_LinkUnsynced(_scopeConnection);
        }

        /// <summary>
        /// Disposes the owned connection
        /// </summary>
        public void Dispose()
        {
            if (!_bDisposed)
            {
                _bDisposed = true;
                _scopeConnection.Dispose();
            }
        }

        #endregion
    }
}
