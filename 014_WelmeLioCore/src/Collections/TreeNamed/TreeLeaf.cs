namespace WelmeLio.Core.Collections.TreeNamed
{
    /// <summary>
    /// A named node of a tree that may carry an item; its children are keyed by name.
    /// </summary>
    public class TreeLeaf<T>
    {
        #region Fields
        private readonly string _strName;
        private readonly TreeLeafCollection<T> _children;
        private T _tItem;
        #endregion

        /// <summary>
        /// Creates a node with a name and no item or children.
        /// </summary>
        public TreeLeaf(string strName)
        {
            _strName = strName;
            _children = new TreeLeafCollection<T>();
        }

        /// <summary>
        /// The node's name, unique among its siblings.
        /// </summary>
        public string Name
        {
            get { return _strName; }
        }

        /// <summary>
        /// The item the node carries, or the default when none.
        /// </summary>
        public T Item
        {
            get { return _tItem; }
            set { _tItem = value; }
        }

        /// <summary>
        /// True when the node carries an item.
        /// </summary>
        public bool HasItem
        {
            get { return _tItem != null; }
        }

        /// <summary>
        /// The child nodes, in the order they were added.
        /// </summary>
        public TreeLeafCollection<T> Children
        {
            get { return _children; }
        }
    }
}
