using System.ComponentModel;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.WPF.Licensing;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF.ViewModel
{
  /// <summary>
  /// Base of the application's view models: the zone they talk in, the application services, the
  /// licence state, and the view's own settings.
  /// </summary>
  public abstract class BaseCoreViewModel : BaseViewModel
  {
    #region Data Members
    private static readonly AppLicenseState _appLicenses = new AppLicenseState();
    private ZoneBase _zone = null;
    #endregion

    #region Constructors
    protected BaseCoreViewModel()
    {
    }
    #endregion

    #region Static
    /// <summary>
    /// True when running inside a XAML designer rather than the application.
    /// </summary>
    public static bool InDesignMode()
    {
      return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The zone the view model sends and receives messages in, and finds its partners in.
    /// </summary>
    public ZoneBase Zone
    {
      get { return _zone; }
      protected set
      {
        if (ReferenceEquals(_zone, value))
          return;
        OnZoneChanging();
        _zone = value;
        OnZoneChanged();
      }
    }

    /// <summary>
    /// The licence state (no licence is held).
    /// </summary>
    public AppLicenseState AppLicenses => _appLicenses;

    /// <summary>
    /// The application's facilities (settings).
    /// </summary>
    public IAppFacilitiesService AppFacilities => ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

    /// <summary>
    /// The application's environment (folders).
    /// </summary>
    public IAppEnvironmentService AppEnvironment => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

    /// <summary>
    /// The product running, or null.
    /// </summary>
    public IAppProductService AppProduct => ZoneApplication.Current.Services.FindFirst<IAppProductService>();

    /// <summary>
    /// The view manager that opens windows.
    /// </summary>
    public IViewManagerService ViewManager => ZoneApplication.Current.Services.Locate<IViewManagerService>();

    /// <summary>
    /// The user settings of this kind of view ("Views/TypeName").
    /// </summary>
    public Setting ViewSettings => AppFacilities.UserSettings.AddPath("Views").AddPath(GetType().Name);
    #endregion

    #region Protected Functions
    /// <summary>
    /// The zone is about to change: the old zone's handlers are dropped.
    /// </summary>
    protected virtual void OnZoneChanging()
    {
      if (_zone == null)
        return;

      _zone.Mediator.Unregister(this);
      _zone.Registery.ModelAdded -= Registery_ModelAdded;
      _zone.Registery.ModelRemoved -= Registery_ModelRemoved;
    }

    /// <summary>
    /// The zone changed: licence changes and the zone's registry are followed.
    /// </summary>
    protected virtual void OnZoneChanged()
    {
      if (_zone == null)
        return;

      _zone.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);
      _zone.Registery.ModelAdded += Registery_ModelAdded;
      _zone.Registery.ModelRemoved += Registery_ModelRemoved;
    }

    /// <summary>
    /// The licences changed: the licence state is read again.
    /// </summary>
    protected virtual void OnLicenseChanged(MsgLicenseChanged licenseChanged)
    {
      RaisePropertyChanged(nameof(AppLicenses));
    }

    /// <summary>
    /// An object joined the zone's registry.
    /// </summary>
    protected virtual void OnRegistryModelAdded(object viewModel)
    {
    }

    /// <summary>
    /// An object left the zone's registry.
    /// </summary>
    protected virtual void OnRegistryModelRemoved(object viewModel)
    {
    }

    /// <summary>
    /// Leaves the zone.
    /// </summary>
    protected override void DisposeObject()
    {
      Zone = null;
      base.DisposeObject();
    }
    #endregion

    #region Event Handlers
    private bool Handler_LicenseChanged(object sender, MsgLicenseChanged licenseChanged)
    {
      OnLicenseChanged(licenseChanged);
      return false;
    }

    private void Registery_ModelAdded(object viewModel)
    {
      if (!ReferenceEquals(viewModel, this))
        OnRegistryModelAdded(viewModel);
    }

    private void Registery_ModelRemoved(object viewModel)
    {
      if (!ReferenceEquals(viewModel, this))
        OnRegistryModelRemoved(viewModel);
    }
    #endregion
  }
}
