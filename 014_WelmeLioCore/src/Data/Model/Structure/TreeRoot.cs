using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure
{
    /// <summary>
    /// The root node of an item tree; CreateItem makes new items below a node
    /// </summary>
    public abstract class TreeRoot<TKey, T> : TreeLeaf<TKey, T>
        where T : class, ITreeItem<TKey>
    {
        #region Constructors

        /// <summary>
        /// A tree whose root holds the item
        /// </summary>
        protected TreeRoot(T itemRoot)
            : base(null, itemRoot)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Makes a new item named strName below the parent node
        /// </summary>
        public abstract T CreateItem(TreeLeaf<TKey, T> treeLeafParent, string strName);

        #endregion
    }
}
