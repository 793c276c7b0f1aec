using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using WelmeLio.Core.Data.Model.Interfaces.StorageTree;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync
{
  /// <summary>
  /// A node of a bound tree of keyed models (a drop target), with its view state.
  /// </summary>
  public class BoundTreeLeafSync<TKey, T> : INotifyPropertyChanged, IDropableElement where T : ITreeItem<TKey>
  {
    #region Constants
    /// <summary>
    /// Separator of the names in a node's path.
    /// </summary>
    public const string PATH_SEPARATOR = "/";
    #endregion

    #region Data Members
    private readonly T _tModel;
    private readonly BoundTreeLeafCollectionSync<TKey, T> _colChildren;
    private BoundTreeRootSync<TKey, T> _treeRoot;
    private BoundTreeLeafSync<TKey, T> _leafParent = null;
    private bool _bIsSelected = false;
    private bool _bIsExpanded = false;
    private bool _bIsEditing = false;
    #endregion

    #region Events
    /// <summary>
    /// Raised when a bound property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Constructors
    /// <summary>
    /// A node of the tree (the tree itself when treeRoot is null) for the model.
    /// </summary>
    protected internal BoundTreeLeafSync(BoundTreeRootSync<TKey, T> treeRoot, T tModel)
    {
      _treeRoot = treeRoot ?? (BoundTreeRootSync<TKey, T>)this;
      _tModel = tModel;
      _colChildren = new BoundTreeLeafCollectionSync<TKey, T>(this);

      if (tModel is INotifyPropertyChanged notifyModel)
        notifyModel.PropertyChanged += Model_PropertyChanged;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The bound model.
    /// </summary>
    public T Model => _tModel;

    /// <summary>
    /// Key of the model.
    /// </summary>
    public TKey ID => _tModel.ID;

    /// <summary>
    /// Name of the model.
    /// </summary>
    public string Name => _tModel.Name;

    /// <summary>
    /// The node above, or null for the top node.
    /// </summary>
    public BoundTreeLeafSync<TKey, T> Parent
    {
      get { return _leafParent; }
      internal set { _leafParent = value; }
    }

    /// <summary>
    /// The nodes below, in name order.
    /// </summary>
    public BoundTreeLeafCollectionSync<TKey, T> Children => _colChildren;

    /// <summary>
    /// The tree holding the node.
    /// </summary>
    public BoundTreeRootSync<TKey, T> Root => _treeRoot;

    /// <summary>
    /// Path of the node below the top node ("a/b").
    /// </summary>
    public string LeafPath => GetPath(true, false);

    /// <summary>
    /// Depth below the top node (0 for the top node).
    /// </summary>
    public int Depth => _leafParent == null ? 0 : _leafParent.Depth + 1;

    /// <summary>
    /// Whether the node is the tree's current node.
    /// </summary>
    public bool IsSelected
    {
      get { return _bIsSelected; }
      set
      {
        if (_bIsSelected == value)
          return;
        SetSelected(value);
        _treeRoot.OnLeafSelected(this, value);
      }
    }

    /// <summary>
    /// Whether the node shows its children; expanding raises the tree's TreeLeafOpening first.
    /// </summary>
    public bool IsExpanded
    {
      get { return _bIsExpanded; }
      set
      {
        if (_bIsExpanded == value)
          return;
        if (value)
          _treeRoot.OnLeafOpening(this);
        _bIsExpanded = value;
        RaisePropertyChanged(nameof(IsExpanded));
      }
    }

    /// <summary>
    /// Whether the node's name is being edited; the tree raises BeginEdit and EndEdit.
    /// </summary>
    public bool IsEditing
    {
      get { return _bIsEditing; }
      set
      {
        if (_bIsEditing == value)
          return;
        _bIsEditing = value;
        RaisePropertyChanged(nameof(IsEditing));
        _treeRoot.OnLeafEditing(this, value);
      }
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// The names from the top node down to the node holding this one (the container's path),
    /// joined by "/"; down to this node itself when bIncludeSelf, and with the top node's own
    /// name when bIncludeRoot.
    /// </summary>
    public string GetPath(bool bIncludeSelf = false, bool bIncludeRoot = false)
    {
      List<string> lstNames = new List<string>();
      for (BoundTreeLeafSync<TKey, T> leaf = bIncludeSelf ? this : _leafParent; leaf != null; leaf = leaf.Parent)
      {
        if (leaf.Parent != null || bIncludeRoot)
          lstNames.Insert(0, leaf.Name);
      }

      return string.Join(PATH_SEPARATOR, lstNames);
    }

    /// <summary>
    /// Whether this node is the node given or one below it.
    /// </summary>
    public bool IsUnder(BoundTreeLeafSync<TKey, T> leaf)
    {
      for (BoundTreeLeafSync<TKey, T> leafAbove = this; leafAbove != null; leafAbove = leafAbove.Parent)
      {
        if (leafAbove == leaf)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Every node below this one, depth first.
    /// </summary>
    public IEnumerable<BoundTreeLeafSync<TKey, T>> AllSubItems()
    {
      foreach (BoundTreeLeafSync<TKey, T> leafChild in _colChildren.ToList())
      {
        yield return leafChild;
        foreach (BoundTreeLeafSync<TKey, T> leafSub in leafChild.AllSubItems())
          yield return leafSub;
      }
    }

    /// <summary>
    /// The model's key changed from keyOld (a new model stored): the tree finds it by its new key.
    /// </summary>
    public void ReIndex(TKey keyOld)
    {
      _treeRoot.ReIndex(this, keyOld);
    }

    /// <summary>
    /// Raises PropertyChanged for the named property.
    /// </summary>
    public void RaisePropertyChanged(string strPropertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strPropertyName));
    }

    /// <summary>
    /// The node's name.
    /// </summary>
    public override string ToString()
    {
      return Name ?? string.Empty;
    }
    #endregion

    #region Event Handlers
    private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // The node shows the model's properties; a rename also moves it to its place.
      RaisePropertyChanged(e.PropertyName);
      if (e.PropertyName == nameof(Name))
        _leafParent?.Children.Reposition(this);
    }
    #endregion

    #region Internal Functions
    /// <summary>
    /// Sets the selection without telling the tree.
    /// </summary>
    internal void SetSelected(bool bSelected)
    {
      if (_bIsSelected == bSelected)
        return;
      _bIsSelected = bSelected;
      RaisePropertyChanged(nameof(IsSelected));
    }
    #endregion
  }
}
