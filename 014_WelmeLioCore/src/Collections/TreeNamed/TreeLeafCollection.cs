using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Collections.TreeNamed
{
    /// <summary>
    /// The children of a tree node, one per name, in the order they were added.
    /// </summary>
    public class TreeLeafCollection<T> : IEnumerable<TreeLeaf<T>>
    {
        private readonly List<TreeLeaf<T>> _lstLeaves = new List<TreeLeaf<T>>();
        private readonly Dictionary<string, TreeLeaf<T>> _dictLeaves = new Dictionary<string, TreeLeaf<T>>();

        internal TreeLeafCollection()
        {
        }

        /// <summary>
        /// Children held.
        /// </summary>
        public int Count
        {
            get { return _lstLeaves.Count; }
        }

        /// <summary>
        /// Returns the child with this name, adding it first when there is none.
        /// </summary>
        public TreeLeaf<T> Add(string strName)
        {
            string strKey = strName ?? string.Empty;
            TreeLeaf<T> leaf;
            if (!_dictLeaves.TryGetValue(strKey, out leaf))
            {
                leaf = new TreeLeaf<T>(strKey);
                _dictLeaves.Add(strKey, leaf);
                _lstLeaves.Add(leaf);
            }
            return leaf;
        }

        /// <summary>
        /// Enumerates the children in the order they were added.
        /// </summary>
        public IEnumerator<TreeLeaf<T>> GetEnumerator()
        {
            return _lstLeaves.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
