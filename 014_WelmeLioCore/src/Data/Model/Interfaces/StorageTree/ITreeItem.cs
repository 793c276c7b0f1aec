using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageTree
{
    /// <summary>
    /// An item kept in a tree storage: its key, its parent's key and its name
    /// </summary>
    public interface ITreeItem<TKey> : IIdenifiable<TKey>
    {
        /// <summary>
        /// Key of the parent item
        /// </summary>
        TKey ParentID { get; }

        /// <summary>
        /// Name of the item below its parent
        /// </summary>
        string Name { get; }
    }
}
