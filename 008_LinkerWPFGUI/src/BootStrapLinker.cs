using System;
using System.Collections.Generic;
using WelmeLio.ApplicationCore.WPF;

// Architecture
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Interfaces;
using Linker.Engine.Document.FileCache;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using Linker.WPFGUI.WindowViewModel.Options;
using Linker.WPFGUI.WindowView.Options;
using Linker.WPFGUI.WindowViewModel.Export;
using Linker.WPFGUI.WindowView.Export;
using WelmeLio.Core.MVVM.ViewModel;
using Linker.WPFGUI.WindowViewModel.Import;
using Linker.WPFGUI.WindowView.Import;
using System.Windows;
using Linker.WPFGUI.WindowView.AutoFile;
using Linker.WPFGUI.Macro;
using Linker.WPFGUI.WindowViewModel.FolderSelect;
using Linker.WPFGUI.WindowView.FolderSelect;
using Linker.WPFGUI.WindowViewModel.FileRecover;
using Linker.WPFGUI.WindowView.FileRecover;

// Local
using Linker.WPFGUI.Services;
using Linker.Engine.Services;

using Linker.WPFGUI.WindowViewModel.EditLink;
using Linker.WPFGUI.WindowView.EditLink;

using Linker.WPFGUI.WindowViewModel.AutoFile;

using Linker.WPFGUI.WindowViewModel.OnlineBucket;
using Linker.WPFGUI.WindowViewModel.OnlineLogin;

using Linker.WPFGUI.WindowViewModel.Main;
using Linker.WPFGUI.WindowView.Main;
using Linker.WPFGUI.WindowView.OnlineBucket;
using Linker.WPFGUI.WindowView.OnlineLogin;

using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.Service;


namespace Linker.WPFGUI
{
  public class BootStrapLinker : BootStrapWPF
  {
    public override void RegisterStartupServices()
    {
      // The product service is registered before the base startup services, which may rely on it.
      ZoneApplication.Current.Services.RegisterService<IAppProductService, AppProductLinkerService>(false);
      base.RegisterStartupServices();
    }

    public override void RegisterServices()
    {
      IAppEnvironmentService sysHelper = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

      ZoneApplication.Current.Services.RegisterService<ITrafficMonitorService, TrafficMonitorService>(false);
      ZoneApplication.Current.Services.RegisterService<ILinkerIdentityService, LinkerIdentityService>(false);
      ZoneApplication.Current.Services.RegisterService<ILinkerResourceService, LinkerResourceService>(false);
      // The file cache directory is set before base registration so later services find it in
      // place.
      LocalFileHandle.CacheDirectory = sysHelper.MakeApplicationTempDirectory("Cache");

      base.RegisterServices();
    }

    public override void RegisterViews(IViewManagerService viewManager)
    {
      // Each view model is paired with its window here; ShowView for an unregistered model cannot
      // resolve a window.
      viewManager.Register<WindowMainModel, WindowMain>();
      viewManager.Register<WindowEditLinkModel, WindowEditLink>();
      viewManager.Register<WindowOptionsModel, WindowOptions>();
      viewManager.Register<WindowEditRuleSetModel, WindowEditRuleSet>();
      viewManager.Register<WindowOnlineBucketModel, WindowOnlineBucket>();
      viewManager.Register<WindowOnlineLoginModel, WindowOnlineLogin>();
      viewManager.Register<WindowImportExchangeModel, WindowImportExchange>();
      viewManager.Register<WindowImportExternalModel, WindowImportExternal>();
      viewManager.Register<WindowImportSiteModel, WindowImportSite>();
      viewManager.Register<WindowExportExternalModel, WindowExportExternal>();
      viewManager.Register<WindowFolderSelectModel, WindowFolderSelect>();
      viewManager.Register<WindowFileRecoverModel, WindowFileRecover>();

      base.RegisterViews(viewManager);
    }

    /// <summary>
    /// Order matters: recovery runs first, then documents, then exchange files, and the empty main
    /// window only if nothing opened.
    /// </summary>
    public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
    {
      // Create lists of files to process
      List<string> lstDocuments = new List<string>();
      // Arguments that are not existing files are dropped silently; ".lnkxch" files are matched
      // case-insensitively.
      List<string> lstExchnages = new List<string>();

      // Check for any files to recover
      DocumentFileMacros.RecoveryFiles_Check(viewManager);

      // If we received a list of arguments
      if (astrArguments.Length != 0)
      {
        // Build a list of files to open
        foreach (string strArgument in astrArguments)
        {
          // Check the argument is a file that exists
          if (System.IO.File.Exists(strArgument) == true)
          {
            // Determine the type of file
            if(strArgument.EndsWith(".lnkxch", StringComparison.OrdinalIgnoreCase) == true)
              lstExchnages.Add(strArgument);
            else
              lstDocuments.Add(strArgument);
          }
        }
      }
      else
      {
        // Check if we should automatically open the last file
        IAppFacilitiesService facilityHerlper = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();
        // The last file is reopened only when no arguments were passed and the setting is on; it
        // defaults to off.
        if (facilityHerlper.UserSettings.GetValue<bool>("Application/LastFileAutoOpen", false) == true)
          lstDocuments.Add(facilityHerlper.UserSettings.GetValue<string>("Application/LastFileOpened"));
      }

      // Iterate the documents to open
      foreach (string strFile in lstDocuments)
        DocumentFileMacros.Document_OpenFile(viewManager, strFile);

      // Iterate the exchanges to open
      if (lstExchnages.Count > 0)
        DocumentFileMacros.ExchangeFiles_Show(viewManager, lstExchnages);

      // Check if we have an document open
      if (DocumentFileMacros.Document_HasWindowOpen(viewManager) == false)
      {
        // No file open. Open the application in None mode (minimal layout).
        viewManager.ShowView<WindowMainModel>(null, (WindowMainModel model) => { model.StartMode(true); });
      }
    }

    /// <summary>
    /// Every open document is closed when Windows ends the session; one failing close does not stop
    /// the others.
    /// </summary>
    public override void SessionEnding(ReasonSessionEnding reasonEnding)
    {
      // Each open window should have requested the closure of the application so we can just check for documents needing saving
      foreach (WindowMainModel modelWindow in ZoneApplication.Current.Services.Locate<IViewManagerService>().IterateViewModels<WindowMainModel>())
      {
        // Close the document
        try { modelWindow.Document_Close(); } catch (Exception) { }
      }

      base.SessionEnding(reasonEnding);
    }

    /// <summary>
    /// Documents are closed only on an exit with no error and not a slave exit; otherwise the base
    /// handles closure alone.
    /// </summary>
    public override void CloseApplication(Exception expError, bool slaveExit)
    {
      // Check if closure was a clean exit
      if (expError == null && slaveExit == false)
      {
        // Each open window should have requested the closure of the application so we can just check for documents needing saving
        foreach (WindowMainModel modelWindow in ZoneApplication.Current.Services.Locate<IViewManagerService>().IterateViewModels<WindowMainModel>())
        {
          // Close the document
          try { modelWindow.Document_Close(); } catch (Exception) { }
        }
      }

      base.CloseApplication(expError, slaveExit);
    }
  }
}
