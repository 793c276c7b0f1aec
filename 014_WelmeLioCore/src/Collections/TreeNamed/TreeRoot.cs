namespace WelmeLio.Core.Collections.TreeNamed
{
    /// <summary>
    /// The top node of a named tree, which can find or build the node of a path below it.
    /// </summary>
    public class TreeRoot<T> : TreeLeaf<T>
    {
        private static readonly char[] _achPathSeparators = { '/', '\\' };

        /// <summary>
        /// Creates a tree whose top node has the given name.
        /// </summary>
        public TreeRoot(string strRootName) : base(strRootName)
        {
        }

        /// <summary>
        /// The node of a path of names split on '/' or '\' (empty parts skipped), relative to
        /// this root; missing nodes are added. An empty path gives the root.
        /// </summary>
        public TreeLeaf<T> EnsurePath(string strPath)
        {
            TreeLeaf<T> leaf = this;
            if (string.IsNullOrEmpty(strPath))
                return leaf;

            foreach (string strPart in strPath.Split(_achPathSeparators, System.StringSplitOptions.RemoveEmptyEntries))
            {
                string strName = strPart.Trim();
                if (strName.Length > 0)
                    leaf = leaf.Children.Add(strName);
            }
            return leaf;
        }
    }
}
