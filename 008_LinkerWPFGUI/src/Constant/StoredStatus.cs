namespace Linker.WPFGUI.Constant
{
    // Stored -----
    /// <summary>
    /// The possible states of our link object, in terms of data-storage.
    /// </summary>
    public enum StoredStatus
    {
        /// <summary>
        /// None means the state is not known yet; Checking means a lookup is in progress.
        /// </summary>
        None,
        Checking,
        LocalData,
        Internet,
    }
}
