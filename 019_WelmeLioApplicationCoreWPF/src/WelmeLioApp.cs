using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.WPF
{
  /// <summary>
  /// Application base: runs the boot sequence the application creates, and closes it on session
  /// end and exit.
  /// </summary>
  public abstract class WelmeLioApp : Application
  {
    #region Data Members
    private BootStrapBase _bootStrap = null;
    private Mutex _mutexInstance = null;
    private Exception _expError = null;
    #endregion

    #region Constructors
    protected WelmeLioApp() : base()
    {
    }
    #endregion

    #region Abstract
    /// <summary>
    /// Creates the application's boot sequence.
    /// </summary>
    protected abstract BootStrapBase CreateBootStrap();
    #endregion

    #region Overrides
    /// <summary>
    /// Boots the application; no window closing during the start ends it.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      DispatcherUnhandledException += App_DispatcherUnhandledException;

      ShutdownMode = ShutdownMode.OnExplicitShutdown;
      _bootStrap = CreateBootStrap();
      _bootStrap.Boot(ClaimFirstInstance, e.Args);
      ShutdownMode = ShutdownMode.OnLastWindowClose;

      // Nothing opened: nothing keeps the application running.
      if (Windows.Count == 0)
        Shutdown();
    }

    /// <summary>
    /// Tells the boot sequence that Windows ends the session.
    /// </summary>
    protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
    {
      _bootStrap?.SessionEnding(e.ReasonSessionEnding);
      base.OnSessionEnding(e);
    }

    /// <summary>
    /// Closes the boot sequence, with the error that ended the application if any.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
      try
      {
        _bootStrap?.CloseApplication(_expError, false);
      }
      finally
      {
        _mutexInstance?.Dispose();
        base.OnExit(e);
      }
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// True when no other instance of the product runs in this session.
    /// </summary>
    private bool ClaimFirstInstance()
    {
      string strProduct = ZoneApplication.Current.Services.FindFirst<IAppProductService>()?.ProductCode ?? GetType().Assembly.GetName().Name;
      _mutexInstance = new Mutex(true, "WelmeLio.Instance." + strProduct, out bool bCreatedNew);
      return bCreatedNew;
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // An unhandled error ends the application; CloseApplication receives it.
      AppLog.Output.WriteError("Unhandled error", nameof(WelmeLioApp), e.Exception);
      _expError = e.Exception;
      e.Handled = true;
      Shutdown(1);
    }
    #endregion
  }
}
