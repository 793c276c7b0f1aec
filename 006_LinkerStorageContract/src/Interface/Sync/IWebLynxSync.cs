using System;
using System.Linq;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Interface.Sync.Relation;
using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Storage.Contract.Interface.Sync
{
    /// <summary>
    /// Manage internal state table data - used only for client and/or cross database sync (i.e. MS SQL Server or other DBMS for server, SQLite for client)
    /// </summary>
    public interface IWebLynxSync
        : IDisposable
    {
        /// <summary>
        /// Create a copy of this instance
        /// </summary>
        /// <returns>Same connection information in a new instance</returns>
        IWebLynxSync Clone();

        /* ---------------------- Storage of Table Row Types ---------------------- */

        /// <summary> Fetch with state flags </summary>
        ISummaryStorage SummaryStorage { get; }

        /// <summary> Fetch with state flags, delete if server says so </summary>
        ITagStorage TagStorage { get; }
        /// <summary> Fetch with state flags, delete if server says so </summary>
        IFolderStorage FolderStorage { get; }
        /// <summary> Fetch with state flags, delete if server says so </summary>
        ITagPageStorage TagPageStorage { get; }
        /// <summary> Fetch with state flags, delete if server says so </summary>
        IFolderPageStorage FolderPageStorage { get; }
        /// <summary> Fetch with state flags, delete if server says so </summary>
        ILinkStorage LinkStorage { get; }
        /// <summary> Fetch with state flags, delete if server says so </summary>
        ILinkNoteStorage LinkNoteStorage { get; }

        /// <summary> Client state set to deleated after removal from server </summary>
        void CleanOrphanedFolders();
        /// <summary> Client state set to deleated after removal from server </summary>
        void CleanOrphanedTags();
        /// <summary> Client state set to deleated after removal from server </summary>
        void CleanOrphanedLinks();
    }
}
