using Linker.Storage.Contract.Model.Sync.Version;

namespace Linker.Storage.Contract.Interface.Sync.Relation
{
    /// <summary>
    /// Manage internal state table data - used only for client and/or cross database sync (i.e. MS SQL Server or other DBMS for server, SQLite for client)
    /// </summary>
    public interface ISummaryStorage
    {
        /// <summary> Latest Changes of table rows compared to last sync done (if server) or validation successful (if client) </summary>
        SummarySync GetVersionSummary();
    }
}
