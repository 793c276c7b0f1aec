namespace Linker.Engine.AsyncOperation.OnlineSync.Events
{
    /// <summary>
    /// Collection events changed raised for online storage ITreeStorage and IListStorage items,
    /// after manual edits, file loads or online data synchronisation.
    /// </summary>
    public delegate void SyncEntitiesEventDelegate(object sender, SyncEntitiesEventArgs args);
}
