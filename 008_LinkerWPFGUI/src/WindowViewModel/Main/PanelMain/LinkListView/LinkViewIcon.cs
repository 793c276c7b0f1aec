/*
 * Wraps a LinkView as a bound list item that gets its icon bitmap from the owning
 * LinkViewIconCollection the first time IconImage is read. That first read may return null while
 * the collection's cache fetches the icon in the background. When the cache later writes a new
 * IconCacheStatus into the model, OnModelPropertyChanged raises IconImage so the binding asks
 * again.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Linker.Storage.Contract.Model.Composite;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.MVVM.ViewModel.BoundTypesSync;
using Linker.Storage.Contract.Constant;

namespace Linker.WPFGUI.WindowViewModel.Main.PanelMain.LinkListView
{
  public class LinkViewIcon
    : ItemEditSync<long, LinkView>, IIdenifiable<long>
  {
    #region Class Fields ...

    private BitmapImage _imageIcon;

    #endregion //Class Fields ...

    public LinkViewIcon(LinkView tModel) :
      base(tModel)
    {
    }

    public long ID => Model.ID;

    public LinkView Link => Model;

    public BitmapImage IconImage
    {
      get
      {
        // Only a non-null bitmap is kept. A null result leaves the field empty, so the next read
        // asks the collection again, which is how an icon appears after its download finishes.
        if(_imageIcon == null)
        {
          LinkViewIconCollection colLinkIcons = this.LocalOwner<LinkViewIconCollection>();
          if (colLinkIcons != null)
            _imageIcon = colLinkIcons.FetchIcon(this);
        }
        return _imageIcon;
      }
    }

    public bool HasDescription => !string.IsNullOrEmpty(Model.Description);

    protected override void OnModelPropertyChanged(string propertyName)
    {
      LinkViewIconCollection colLinkIcons = this.LocalOwner<LinkViewIconCollection>();
      // An item not owned by a LinkViewIconCollection ignores all model changes.
      if (colLinkIcons == null)
        return;

      switch(propertyName)
      {
        case nameof(LinkView.Description):
          this.RaisePropertyChanged(nameof(HasDescription));
          break;
        case nameof(LinkView.IconCacheStatus):
        case nameof(LinkView.IconPath):
          // Only these four states re-raise IconImage. Other states, such as Loading or CacheMiss,
          // leave the binding alone.
          switch(Link.IconCacheStatus)
          {
            case IconCacheState.InvalidLink:
            case IconCacheState.FetchFailed:
            case IconCacheState.IconDataReady:
            case IconCacheState.IconCreateSuccess:
              this.RaisePropertyChanged(nameof(IconImage));
              break;
          }
          break;
      }
    }
  }
}
