/*
 * A list box that starts a drag of its view model's data once the left button moves far enough
 * from a press on an item, and takes drops for its view model onto the item under the pointer. The
 * press position, set on button down and cleared on button up or when a drag begins, gates the
 * drag. The dragging flag stays set for the whole blocking DoDragDrop call, so the list refuses
 * its own data. A drop moves unless Ctrl is held, and a reported Move lets the source view model
 * remove what it sent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WelmeLio.Core.MVVM.Interface.DragDrop;

namespace WelmeLio.Core.WPFGUI.Behavior.DragDrop.Specialized
{
  /// <summary>
  /// A list box that drags its view model's data (IDragable) and takes drops for its view model
  /// (IDropable), onto the item under the pointer.
  /// </summary>
  public class DragListBox : ListBox
  {
    #region Data Members
    /// <summary>
    /// Press position relative to the list; null when no press can start a drag.
    /// </summary>
    private Point? _ptDragStart = null;
    /// <summary>
    /// True while DoDragDrop runs from this list, so its own drag-over and drop offer no effect.
    /// </summary>
    private bool _bDragging = false;
    #endregion

    #region Constructors
    public DragListBox()
    {
      AllowDrop = true;
    }
    #endregion

    #region Overrides - Drag
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      _ptDragStart = e.GetPosition(this);
      base.OnPreviewMouseLeftButtonDown(e);
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      _ptDragStart = null;
      base.OnPreviewMouseLeftButtonUp(e);
    }

    protected override void OnPreviewMouseMove(MouseEventArgs e)
    {
      base.OnPreviewMouseMove(e);

      if (_bDragging || _ptDragStart == null || e.LeftButton != MouseButtonState.Pressed)
        return;

      // Either axis alone is enough: with minimum distances of 4 and 4, a move of (3,2) stays a
      // click, while (5,0) starts a drag.
      Vector vecMoved = e.GetPosition(this) - _ptDragStart.Value;
      if (System.Math.Abs(vecMoved.X) < SystemParameters.MinimumHorizontalDragDistance
        && System.Math.Abs(vecMoved.Y) < SystemParameters.MinimumVerticalDragDistance)
        return;

      // Only a drag that starts on an item drags the selection.
      if (ItemUnder(e.OriginalSource as DependencyObject) == null)
        return;

      if (!(DataContext is IDragable dragable))
        return;

      IDataObject dataObject = dragable.GetDragData();
      if (dataObject == null)
        return;

      // Cleared so that, after this drag ends, a new drag needs a fresh press.
      _ptDragStart = null;
      _bDragging = true;
      try
      {
        DragDropEffects effects = System.Windows.DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy | DragDropEffects.Move);
        // Only a Move tells the source to remove the data; a copy or a cancelled drag leaves it in
        // place.
        if ((effects & DragDropEffects.Move) == DragDropEffects.Move)
          dragable.RemoveDraggedData(dataObject);
      }
      finally
      {
        _bDragging = false;
      }
    }
    #endregion

    #region Overrides - Drop
    protected override void OnDragEnter(DragEventArgs e)
    {
      base.OnDragEnter(e);
      SetDropEffects(e);
    }

    protected override void OnDragOver(DragEventArgs e)
    {
      base.OnDragOver(e);
      SetDropEffects(e);
    }

    protected override void OnDrop(DragEventArgs e)
    {
      base.OnDrop(e);

      // A drop back onto the list it came from is no drop.
      if (_bDragging || !(DataContext is IDropable dropable))
        return;

      // Null when the drop misses every item; CanDropData decides whether that is allowed.
      IDropableElement element = ElementUnder(e.OriginalSource as DependencyObject);
      if (!dropable.CanDropData(e.Data, element))
        return;

      e.Effects = DropEffects(dropable, e);
      dropable.DropData(e.Data, element);
      e.Handled = true;
    }
    #endregion

    #region Private Functions
    private void SetDropEffects(DragEventArgs e)
    {
      if (_bDragging || !(DataContext is IDropable dropable) || !dropable.CanDropData(e.Data, ElementUnder(e.OriginalSource as DependencyObject)))
        e.Effects = DragDropEffects.None;
      else
        e.Effects = DropEffects(dropable, e);
      // Marked handled even for None, so the base list box cannot change the effects.
      e.Handled = true;
    }

    private static DragDropEffects DropEffects(IDropable dropable, DragEventArgs e)
    {
      // Move unless Ctrl asks for a copy, where moving is supported and offered.
      bool bCopy = (e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;
      // With Move and Copy allowed, no Ctrl gives Move and Ctrl gives Copy; when only Move is
      // allowed, Ctrl gives None.
      if (!bCopy && dropable.DropSupportsMove() && (e.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
        return DragDropEffects.Move;
      return e.AllowedEffects & DragDropEffects.Copy;
    }

    private ListBoxItem ItemUnder(DependencyObject depSource)
    {
      while (depSource != null && depSource != this)
      {
        if (depSource is ListBoxItem item)
          return item;
        // Visual elements go up the visual tree and other content, such as text runs, up the
        // logical tree, so a press deep inside an item's template still finds its ListBoxItem.
        depSource = depSource is Visual || depSource is System.Windows.Media.Media3D.Visual3D
          ? VisualTreeHelper.GetParent(depSource)
          : LogicalTreeHelper.GetParent(depSource);
      }
      return null;
    }

    private IDropableElement ElementUnder(DependencyObject depSource)
    {
      return ItemUnder(depSource)?.DataContext as IDropableElement;
    }
    #endregion
  }
}
