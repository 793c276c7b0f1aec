namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    /// <summary>
    /// A list storage whose items can also be found by name
    /// </summary>
    public interface IListStorageNamed<TKey, T> : IListStorage<TKey, T>
    {
        /// <summary>
        /// The item with this name, or null
        /// </summary>
        T FindItem(string strName);
    }
}
