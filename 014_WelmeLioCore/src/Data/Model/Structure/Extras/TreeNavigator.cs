using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;

namespace WelmeLio.Core.Data.Model.Structure.Extras
{
    /// <summary>
    /// Walks a tree storage by name paths from its home item, creating missing items through the
    /// create callback. Paths are cleaned by the path callback and split at '/' and '\'. Enter and
    /// Exit pair: Exit goes back to where the matching Enter started
    /// </summary>
    public class TreeNavigator<TKey, T>
        where T : class, ITreeItem<TKey>
    {
        #region Fields

        private readonly ITreeStorage<TKey, T> _treeStorage;
        private readonly T _itemHome;
        private readonly Func<TreeNavigator<TKey, T>, string, T> _fnCreate;
        private readonly Func<string, string> _fnCleanPath;
        private List<T> _lstPath;
        private Stack<List<T>> _stackEntered = new Stack<List<T>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Starts at the home item
        /// </summary>
        public TreeNavigator(ITreeStorage<TKey, T> treeStorage, T itemHome, Func<TreeNavigator<TKey, T>, string, T> fnCreate, Func<string, string> fnCleanPath)
        {
            _treeStorage = treeStorage;
            _itemHome = itemHome;
            _fnCreate = fnCreate;
            _fnCleanPath = fnCleanPath;
            _lstPath = new List<T>() { itemHome };
        }

        #endregion

        #region Properties

        /// <summary>
        /// The current item; null after a move to a missing path that was not created
        /// </summary>
        public T Location => (_lstPath == null) ? null : _lstPath[_lstPath.Count - 1];

        /// <summary>
        /// Items from home to the location, both counted (home alone is 1): the depth an item
        /// created below the location takes
        /// </summary>
        public int Depth => (_lstPath == null) ? 0 : _lstPath.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Moves to the path below home, creating missing items
        /// </summary>
        public T MoveTo(string strPath)
        {
            return MoveTo(strPath, true, out _);
        }

        /// <summary>
        /// Moves to the path below home, creating missing items when bCreate
        /// </summary>
        public T MoveTo(string strPath, bool bCreate)
        {
            return MoveTo(strPath, bCreate, out _);
        }

        /// <summary>
        /// Moves to the path below home, creating missing items when bCreate; bIsNew tells whether
        /// any item was created. A missing path not created leaves Location null
        /// </summary>
        public T MoveTo(string strPath, bool bCreate, out bool bIsNew)
        {
            _stackEntered.Clear();
            _lstPath = new List<T>() { _itemHome };
            return Walk(strPath, bCreate, out bIsNew);
        }

        /// <summary>
        /// Moves to the item with this key
        /// </summary>
        public T MoveTo(TKey itemID)
        {
            _stackEntered.Clear();
            _lstPath = new List<T>() { _itemHome };
            if (!EqualityComparer<TKey>.Default.Equals(itemID, _itemHome.ID))
            {
                List<T> lstItems = _treeStorage.FetchPath(itemID).ToList();
                _lstPath = (lstItems.Count == 0) ? null : _lstPath.Concat(lstItems).ToList();
            }
            return Location;
        }

        /// <summary>
        /// Goes down the path from the location, creating missing items
        /// </summary>
        public T Enter(string strPath)
        {
            _stackEntered.Push(_lstPath);
            _lstPath = (_lstPath == null) ? null : new List<T>(_lstPath);
            return Walk(strPath, true, out _);
        }

        /// <summary>
        /// Goes back to where the last Enter started (to the parent when nothing was entered)
        /// </summary>
        public T Exit()
        {
            if (_stackEntered.Count > 0)
            {
                _lstPath = _stackEntered.Pop();
            }
            else if (_lstPath != null && _lstPath.Count > 1)
            {
                _lstPath.RemoveAt(_lstPath.Count - 1);
            }
            return Location;
        }

        /// <summary>
        /// The child of the location with this name, without moving or creating
        /// </summary>
        public T Peek(string strName)
        {
            return (Location == null) ? null : _treeStorage.GetChild(Location.ID, strName);
        }

        /// <summary>
        /// Whether the path from home to the location holds this item (by key)
        /// </summary>
        public bool Contains(T item)
        {
            return _lstPath != null && item != null && _lstPath.Any(o => EqualityComparer<TKey>.Default.Equals(o.ID, item.ID));
        }

        /// <summary>
        /// Names from below home to the location joined by '/'; empty at home
        /// </summary>
        public string MakePath()
        {
            return (_lstPath == null) ? null : string.Join("/", _lstPath.Skip(1).Select(o => o.Name));
        }

        /// <summary>
        /// Back to home, forgetting entered levels
        /// </summary>
        public void Clear()
        {
            _stackEntered.Clear();
            _lstPath = new List<T>() { _itemHome };
        }

        /// <summary>
        /// A navigator at the same location over the same storage
        /// </summary>
        public TreeNavigator<TKey, T> Clone()
        {
            var treeNavigator = new TreeNavigator<TKey, T>(_treeStorage, _itemHome, _fnCreate, _fnCleanPath);
            treeNavigator._lstPath = (_lstPath == null) ? null : new List<T>(_lstPath);
            treeNavigator._stackEntered = new Stack<List<T>>(_stackEntered.Reverse());
            return treeNavigator;
        }

        private T Walk(string strPath, bool bCreate, out bool bIsNew)
        {
            bIsNew = false;
            string strClean = (_fnCleanPath == null) ? strPath : _fnCleanPath(strPath ?? string.Empty);
            foreach (string strName in (strClean ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (_lstPath == null)
                {
                    break;
                }
                T item = _treeStorage.GetChild(Location.ID, strName);
                if (item == null && bCreate)
                {
                    item = _treeStorage.AddItem(Location.ID, _fnCreate(this, strName));
                    bIsNew = true;
                }
                if (item == null)
                {
                    _lstPath = null;
                    break;
                }
                _lstPath.Add(item);
            }
            return Location;
        }

        #endregion
    }
}
