using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// A node of an item tree: its item and its parent node
    /// </summary>
    public class TreeLeaf<TKey, T>
        where T : class, ITreeItem<TKey>
    {
        #region Constructors

        /// <summary>
        /// A node for the item below the parent (null for the root)
        /// </summary>
        public TreeLeaf(TreeLeaf<TKey, T> treeLeafParent, T item)
        {
            Parent = treeLeafParent;
            Item = item;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The item's key
        /// </summary>
        public TKey ID => Item.ID;

        /// <summary>
        /// The item's name
        /// </summary>
        public string Name => Item.Name;

        /// <summary>
        /// The item
        /// </summary>
        public T Item { get; }

        /// <summary>
        /// The parent node, null for the root
        /// </summary>
        public TreeLeaf<TKey, T> Parent { get; }

        /// <summary>
        /// Names from below the root to this node joined by '/'; empty for the root
        /// </summary>
        public string LeafPath
        {
            get
            {
                if (Parent == null)
                {
                    return string.Empty;
                }
                string strParentPath = Parent.LeafPath;
                return (strParentPath.Length == 0) ? Name : strParentPath + "/" + Name;
            }
        }

        #endregion
    }
}
