using System.Collections.Generic;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace Linker.WPFGUI.WindowViewModel.Import.Component
{
  /// <summary>
  /// A folder of the import preview: its path (the model), a tick and the links found under it.
  /// </summary>
  public class LinkAnchorFolder : ItemCheck<string>
  {
    #region Data Members
    private readonly List<ItemCheck<LinkEx>> _lstLinks = new List<ItemCheck<LinkEx>>();
    private bool _bIsExpanded = true;
    #endregion

    #region Constructors
    public LinkAnchorFolder(string strPath) : base(strPath)
    {
      IsChecked = true;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The links under the folder, each with its own tick.
    /// </summary>
    public List<ItemCheck<LinkEx>> Links
    {
      get { return _lstLinks; }
    }

    /// <summary>
    /// Whether the folder shows its links.
    /// </summary>
    public bool IsExpanded
    {
      get { return _bIsExpanded; }
      set
      {
        if (_bIsExpanded == value)
          return;
        _bIsExpanded = value;
        RaisePropertyChanged(nameof(IsExpanded));
      }
    }
    #endregion
  }
}
