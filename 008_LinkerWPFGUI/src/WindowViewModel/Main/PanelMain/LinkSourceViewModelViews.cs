/*
 * View model for the OpenType views offered for a link source document, kept as a selectable enum
 * collection. When exactly one view is selected while a document is loaded, it tells the parent
 * LinkSourceViewModel to send its selector-changed message. ViewSelected also reports a value only
 * when exactly one entry is selected. Loading a new document clears the selection, and MoveTo
 * selects the matching type.
 */
using Linker.Engine.Document;
using Linker.Storage.Contract.Interface.Storage;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.WPFGUI.Collection;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using Linker.WPFGUI.Interfaces;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.ViewModelList.Events;
using Linker.Storage.Contract.Model.Composite;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain
{
  public class LinkSourceViewModelViews : LinkerDocumentViewModel, ISourceLinkOpen
  {
    #region Class Fields ...

    private readonly LinkSourceViewModel _linkSourceViewModel;
    private readonly SelectEnumCollection<OpenType> _selectViewTypes;

    #endregion //Class Fields ...

    public LinkSourceViewModelViews(LinkSourceViewModel linkSourceViewModel) :
      base(linkSourceViewModel.Zone)
    {
      _linkSourceViewModel = linkSourceViewModel;
      _selectViewTypes = new SelectEnumCollection<OpenType>();
      // The handler is attached only outside the designer, and DisposeObject detaches it under the
      // same check, so the two stay paired.
      if(!BaseCoreViewModel.InDesignMode())
      {
        _selectViewTypes.SelectionChanged += _selectViewTypes_SelectionChanged;
      }
    }

    #region Fucntions

    protected override void DisposeObject()
    {
      base.DisposeObject();
      if (!BaseCoreViewModel.InDesignMode())
      {
        _selectViewTypes.SelectionChanged -= _selectViewTypes_SelectionChanged;
      }
    }

    protected override void OnDocumentChanging()
    {
      LinkerDocument l = LinkerDocument;
      base.OnDocumentChanging();
    }

    protected override void OnDocumentChanged()
    {
      LinkerDocument l = LinkerDocument;
      // A new document starts with no view chosen, so ViewSelected is null until a view is picked.
      _selectViewTypes.SelectAllItems(false);
      base.OnDocumentChanged();
    }

    #endregion //Functions
    #region Properties ...

    public SelectEnumCollection<OpenType> Views
    {
      get { return _selectViewTypes; }
    }

    public OpenType? ViewSelected
    {
      get 
      {
        // Zero or several selected entries give null; for example, two selected views return null
        // rather than the first one.
        if(_selectViewTypes.SelectedCount == 1)
        {
          return _selectViewTypes.FirstSelectedEntry().Model.Value; 
        }
        return null;
      }
    }

    public bool MoveTo(OpenType openType)
    {
      // Selection_Check runs only when SetSelectedItems returns true, and then selects the first
      // view if nothing ended up selected.
      if(_selectViewTypes.SetSelectedItems((type) => type.Value == openType))
      {
        Selection_Check();
        return true;
      }
      return false;
    }

    #endregion Properties ...
    #region Event Handlers

    private void _selectViewTypes_SelectionChanged
     (BoundItemCollection<ListEntry<OpenType>, ItemEdit<ListEntry<OpenType>>> sender, 
      BoundSelectChangeEventArgs<ListEntry<OpenType>> args)
    {
      // Selection changes made while no document is attached send no message.
      if (!HaveDocument)
        return;
      if (_selectViewTypes.SelectedCount == 1)
        _linkSourceViewModel.SendSelectorChangedMessage();
    }
    #endregion //Event Handlers

    private void Selection_Check()
    {
      // An empty collection is left alone; otherwise the first entry becomes the default
      // selection.
      if (_selectViewTypes.Count > 0 && _selectViewTypes.SelectedCount == 0)
      {
        _selectViewTypes[0].IsSelected = true;
      }
    }
  }
}
