namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    /// <summary>
    /// A row kept in step with a server: the server's version and a count of local changes
    /// </summary>
    public interface ISyncItem
    {
        /// <summary>
        /// Version the server gave the row, null if never synced
        /// </summary>
        ulong? ServerVersion { get; set; }

        /// <summary>
        /// Local changes not yet pushed; 0 when in step
        /// </summary>
        int ClientVersion { get; set; }
    }
}
