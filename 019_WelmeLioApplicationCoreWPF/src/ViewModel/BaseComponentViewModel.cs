using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
  /// <summary>
  /// Base of a panel's view model: it talks in the zone of the window it belongs to.
  /// </summary>
  public abstract class BaseComponentViewModel : BaseCoreViewModel
  {
    #region Constructors
    protected BaseComponentViewModel(ZoneBase zoneParent)
    {
      if (!InDesignMode())
        Zone = zoneParent;
    }
    #endregion
  }
}
