using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
  /// <summary>
  /// Base of a window's view model: the window gets its own zone area below the application zone
  /// (or, for a window shown with an owner, below the owner's zone), which its panels share.
  /// </summary>
  public abstract class BaseWindowViewModel : BaseCoreViewModel, IViewActivation
  {
    #region Data Members
    private readonly ZoneArea _zoneArea = null;
    #endregion

    #region Constructors
    protected BaseWindowViewModel()
    {
      if (InDesignMode())
        return;

      _zoneArea = new ZoneArea(ZoneApplication.Current);
      Zone = _zoneArea;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The window's zone area, the parent zone of its panels.
    /// </summary>
    public ZoneArea AreaZone => _zoneArea;
    #endregion

    #region Protected Functions
    /// <summary>
    /// The window was activated.
    /// </summary>
    protected virtual void OnViewActivated()
    {
    }
    #endregion

    #region IViewActivation
    void IViewActivation.ViewActivated()
    {
      OnViewActivated();
    }
    #endregion
  }
}
