/*
 * Runs as an async boot task that moves the files in the application's BrowserInst folder into
 * BrowserExt, then deletes BrowserInst and logs the update. Any exception is caught and logged,
 * not rethrown, so a failed copy doesn't stop boot.
 */
using System;
using System.IO;

using WelmeLio.ApplicationCore.Boot.Interfaces;

using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Specific;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.IO.Extentions;

namespace WelmeLio.ApplicationCore.Boot.Tasks
{
  public class TaskCopyBrowserIntegration : IAsynAction<Message, Reply>
  {
    private const string BROWSER_SOURCE = "BrowserInst";
    private const string BROWSER_DEST = "BrowserExt";

    public TaskCopyBrowserIntegration() { }
    /// <summary>
    /// Initialise and Abandon do nothing; all work happens in Execute.
    /// </summary>
    public void Initialise(Monitor<Message, Reply> monitor) { }

    public void Execute(Monitor<Message, Reply> monitor)
    {
      try
      {
        // Setup the facility helper
        IAppEnvironmentService sysHelper = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        // Find the target
        string strSource = sysHelper.MakeApplicationSubDirectory(BROWSER_SOURCE);
        if (Directory.Exists(strSource))
        {
          string strDestination = sysHelper.MakeApplicationSubDirectory(BROWSER_DEST);

          // Copy installation architecture
          string strTarget;
          // EnumerateFiles lists only the top level, so files in subfolders aren't copied, though
          // the recursive delete below removes them.
          foreach (string strFilePath in Directory.EnumerateFiles(strSource))
          {
            if (File.Exists(strFilePath))
            {
              strTarget = Path.Combine(strDestination, Path.GetFileName(strFilePath));
              strFilePath.FastCopy(strTarget);
            }
          }

          // The delete runs only after every copy succeeds; if one throws, control jumps to the
          // catch and BrowserInst is left in place.
          Directory.Delete(strSource, true);
          AppLog.Output.WriteInformation("Browser integration updated", "Copy Browser Ext");
        }
      }
      catch (Exception expError)
      {
        AppLog.Output.WriteError("Error copying files", "Copy Browser Ext", expError);
      }
    }

    public void Abandon() { }
  }
}
