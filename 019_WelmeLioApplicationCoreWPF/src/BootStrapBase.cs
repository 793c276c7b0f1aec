using System;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;

namespace WelmeLio.ApplicationCore.WPF
{
  /// <summary>
  /// An application's boot sequence: the application overrides the steps, WelmeLioApp runs them
  /// in order (startup services, services, views, scopes, start) and closes them on exit.
  /// </summary>
  public abstract class BootStrapBase
  {
    #region Boot Steps
    /// <summary>
    /// Registers the services the others start from: facilities and environment, which read the
    /// product service an application registers before calling this.
    /// </summary>
    public virtual void RegisterStartupServices()
    {
      ZoneApplication.Current.Services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
      ZoneApplication.Current.Services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
    }

    /// <summary>
    /// Registers the application's services.
    /// </summary>
    public abstract void RegisterServices();

    /// <summary>
    /// Pairs view models with their windows.
    /// </summary>
    public abstract void RegisterViews(IViewManagerService viewManager);

    /// <summary>
    /// Opens the application's first windows from the command line arguments.
    /// </summary>
    public abstract void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments);

    /// <summary>
    /// Windows is ending the session (the application then closes as on exit); the reason is
    /// logged. Applications close first what must not be lost.
    /// </summary>
    public virtual void SessionEnding(ReasonSessionEnding reasonEnding)
    {
      AppLog.Output.WriteInformation("Session ending: " + reasonEnding, nameof(BootStrapBase));
    }

    /// <summary>
    /// The application is closing (expError set when an unhandled error ends it; slaveExit when
    /// it only handed its work to the first instance): the services are told.
    /// </summary>
    public virtual void CloseApplication(Exception expError, bool slaveExit)
    {
      foreach (IScopeApplication scope in ZoneApplication.Current.Services.FindAll<IScopeApplication>())
        scope.CloseApplication(expError);
    }
    #endregion

    #region Sequence
    /// <summary>
    /// Runs the boot steps in order; funcFirstInstance, asked once the services are registered,
    /// tells whether no other instance of the product runs.
    /// </summary>
    internal void Boot(Func<bool> funcFirstInstance, string[] astrArguments)
    {
      RegisterStartupServices();
      RegisterServices();
      bool bFirstInstance = funcFirstInstance();

      IViewManagerService viewManager = ZoneApplication.Current.Services.Locate<IViewManagerService>();
      RegisterViews(viewManager);

      foreach (IScopeApplication scope in ZoneApplication.Current.Services.FindAll<IScopeApplication>())
        scope.InitialiseApplication();
      foreach (IScopeApplication scope in ZoneApplication.Current.Services.FindAll<IScopeApplication>())
        scope.StartApplication();

      StartApplication(viewManager, bFirstInstance, astrArguments ?? Array.Empty<string>());
    }
    #endregion
  }
}
