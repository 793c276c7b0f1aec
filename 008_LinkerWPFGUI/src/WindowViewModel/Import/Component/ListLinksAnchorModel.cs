/*
 * Holds the folders of an import preview and keeps their ticks consistent. Assigning Links unhooks
 * handlers from the old folders and links and hooks them onto the new ones. From then on, a
 * folder's tick is copied down to its links, and any link tick change raises
 * LinkCheckChangedChanged. Handlers are hooked only when Links is assigned, so folders or links
 * added to the list afterwards are not watched. LinksChecked reads the current ticks on demand,
 * and the two commands set ticks or expansion on all folders at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Linker.Engine.Exchange.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace Linker.WPFGUI.WindowViewModel.Import.Component
{
  /// <summary>
  /// The preview of an import: the extracted links by folder, each with a tick; the ticked links
  /// are the ones imported.
  /// </summary>
  public class ListLinksAnchorModel : BaseComponentViewModel
  {
    #region Data Members
    private List<LinkAnchorFolder> _lstLinks;
    private RelayCommand _relayCmdCheckItems;
    private RelayCommand _relayCmdExpandFolders;
    #endregion

    #region Events
    /// <summary>
    /// Raised when a tick changes or the links are replaced.
    /// </summary>
    public event EventHandler LinkCheckChangedChanged;
    #endregion

    #region Constructors
    public ListLinksAnchorModel(ZoneArea zoneAreaParent)
      : base(zoneAreaParent)
    {
    }

    protected override void DisposeObject()
    {
      // Going through the setter detaches the handlers from every folder and link, so they no
      // longer call into the disposed model.
      Links = null;
      base.DisposeObject();
    }
    #endregion

    #region Properties
    /// <summary>
    /// The folders of the preview; null shows nothing.
    /// </summary>
    public List<LinkAnchorFolder> Links
    {
      get { return _lstLinks; }
      set
      {
        // Re-assigning the same instance does nothing, so no change events are raised.
        if (ReferenceEquals(_lstLinks, value))
          return;

        // The old list is detached first, so its folders stop pushing ticks or raising events into
        // this model once it is replaced.
        _Attach(_lstLinks, false);
        _lstLinks = value;
        _Attach(_lstLinks, true);

        RaisePropertyChanged(nameof(Links));
        // A new list changes which links are ticked, so listeners are told as if a tick had
        // changed.
        LinkCheckChangedChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// The ticked links, each once.
    /// </summary>
    public List<LinkEx> LinksChecked
    {
      get
      {
        if (_lstLinks == null)
          return new List<LinkEx>();

        // The mapper files the same link copy under each of its folders. Distinct makes a link
        // ticked under both "a" and "b" appear once.
        return _lstLinks.SelectMany(folder => folder.Links).Where(item => item.IsChecked == true).Select(item => item.Model).Distinct().ToList();
      }
    }

    /// <summary>
    /// Ticks every link ("all") or none ("none").
    /// </summary>
    public RelayCommand CommandCheckItems
    {
      get { return _relayCmdCheckItems ?? (_relayCmdCheckItems = new RelayCommand(ActionCheckItems, ActionCanCheckItems)); }
    }

    /// <summary>
    /// Expands every folder ("all") or none ("none").
    /// </summary>
    public RelayCommand CommandExpandFolders
    {
      get { return _relayCmdExpandFolders ?? (_relayCmdExpandFolders = new RelayCommand(ActionExpandFolders, ActionCanExpandFolders)); }
    }
    #endregion

    #region Command Actions
    private void ActionCheckItems(object objParams)
    {
      // Only the value "none" clears. Any other parameter value ticks.
      bool bCheck = objParams.GetParameter("all") != "none";

      // Each folder's tick reaches its links through Folder_PropertyChanged, not here. The
      // can-execute check keeps _lstLinks non-null.
      foreach (LinkAnchorFolder folder in _lstLinks)
        folder.IsChecked = bCheck;
    }

    private bool ActionCanCheckItems(object objParams)
    {
      // With no folders the command is disabled, which also keeps the loop from running on a null
      // list.
      return _lstLinks != null && _lstLinks.Count > 0;
    }

    private void ActionExpandFolders(object objParams)
    {
      bool bExpand = objParams.GetParameter("all") != "none";

      foreach (LinkAnchorFolder folder in _lstLinks)
        folder.IsExpanded = bExpand;
    }

    private bool ActionCanExpandFolders(object objParams)
    {
      return _lstLinks != null && _lstLinks.Count > 0;
    }
    #endregion

    #region Event Handlers
    private void _Attach(List<LinkAnchorFolder> lstFolders, bool bAttach)
    {
      if (lstFolders == null)
        return;

      foreach (LinkAnchorFolder folder in lstFolders)
      {
        // Removing before adding leaves at most one subscription per handler, even if the same
        // folder is attached twice.
        folder.PropertyChanged -= Folder_PropertyChanged;
        if (bAttach)
          folder.PropertyChanged += Folder_PropertyChanged;

        foreach (ItemCheck<LinkEx> item in folder.Links)
        {
          item.PropertyChanged -= Link_PropertyChanged;
          if (bAttach)
            item.PropertyChanged += Link_PropertyChanged;
        }
      }
    }

    /// <summary>
    /// A folder's tick is passed on to its links.
    /// </summary>
    private void Folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      LinkAnchorFolder folder = (LinkAnchorFolder)sender;
      // A null (indeterminate) tick is not pushed down, and changes such as IsExpanded are
      // ignored.
      if (e.PropertyName != nameof(LinkAnchorFolder.IsChecked) || folder.IsChecked == null)
        return;

      // Each link's tick change reaches Link_PropertyChanged, so the event may fire once per link.
      foreach (ItemCheck<LinkEx> item in folder.Links)
        item.IsChecked = folder.IsChecked;
    }

    private void Link_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only tick changes are reported to listeners.
      if (e.PropertyName == nameof(ItemCheck<LinkEx>.IsChecked))
        LinkCheckChangedChanged?.Invoke(this, EventArgs.Empty);
    }
    #endregion
  }
}
