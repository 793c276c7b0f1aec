/*
 * Application-scoped service that owns the MRU file list, the installed and default browser lists,
 * the acquisition manager and the landing-zone document, most of them created on first get and
 * then cached. On start it launches the browser-integration task and loads the landing zone
 * through Messenger. When the reply returns, it is handled on the UI dispatcher: the document is
 * stored, a watcher is set on the Browser Links folder, and links are built from that folder. Each
 * later .json write triggers a rebuild, with requests made during a running build merged into one
 * follow-up run.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using Linker.Engine.Helper;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.IO;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Tasks;
using static WelmeLio.Core.Architecture.Background;
using Linker.Engine.AsyncOperation.OnlineAquisition;
using Linker.Engine.Document;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.Tasks.Messages;

namespace Linker.WPFGUI.Services
{
	/// <summary>
	/// Service for customisation in the application
	/// </summary>
	public class LinkerResourceService : ILinkerResourceService, IScopeApplication
	{
		private MRUFileCollection _mruFiles = null;
		private List<BrowserEntry> _installedBrowsers = null;
		private BrowserEntry _defaultBrowser = null;
		private AquisitionManager _aquisitionManager = null;

		private LinkerDocument _linkerDocumentLZ = null;
		private FileSystemWatcher _fileSystemWatcher = null;
		/// <summary>
		/// _trakerLinkLoad is non-null while a browser-link build is running, and _retryLinkLoad
		/// records that another request arrived meanwhile. Both are changed only from code that has
		/// been sent to the UI dispatcher.
		/// </summary>
		private ITracker _trakerLinkLoad;
		private bool _retryLinkLoad;

		//-----

		private const string MRU_SETTING_NAME = "MRUList";

		//-----

		public AquisitionManager AquisitionManager
		{
			get
			{
				if (_aquisitionManager == null)
					_aquisitionManager = new AquisitionManager();

				return _aquisitionManager;
			}
		}

		public LinkerDocument LandingZone
		{
			get
			{
				// Stays null until the landing-zone load started by StartApplication has
				// completed.
				return _linkerDocumentLZ;
			}
		}

		public MRUFileCollection MRUFiles
		{
			get
			{
				if (_mruFiles == null)
				{
					_mruFiles = new MRUFileCollection();
					// The list is filled before the handler is attached, so loading from settings
					// does not write the same list straight back.
					LoadFiles();

					// From here on, every change to the list is saved to user settings at once.
					_mruFiles.CollectionChanged += _mruFiles_CollectionChanged;
				}

				return _mruFiles;
			}
		}

		//-----

		public BrowserEntry DefaultBrowser
		{
			get
			{
				if (_defaultBrowser == null)
				{
					IAppFacilitiesService appFacilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

					string strDefault = appFacilitiesService.UserSettings.GetValue<string>("Browser/Default", string.Empty);
					// A null result is not cached, so the setting is read and the search repeated
					// on the next get.
					_defaultBrowser = BrowserHelper.FindNamedBrowser(InstalledBrowsers, strDefault);
				}

				return _defaultBrowser;
			}
		}

		public List<BrowserEntry> InstalledBrowsers
		{
			get
			{
				if (_installedBrowsers == null)
				{
					IAppFacilitiesService appFacilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

					// The setting holds identities separated by |. For example, A|B|| gives the
					// set {A, B}, because empty entries are dropped.
					HashSet<string> browsersEnabled = new HashSet<string>(appFacilitiesService.UserSettings.GetValue<string>("Browser/Enabled", string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));

					_installedBrowsers = BrowserHelper.GetBrowsers();

					// With no enabled list stored, every detected browser except the one with
					// identity IEXPLORE.EXE is kept. Otherwise only browsers whose identity is
					// listed are kept.
					if (browsersEnabled.Count == 0)
						_installedBrowsers.RemoveAll(item => String.Equals(item.Identity, "IEXPLORE.EXE"));
					else
						_installedBrowsers.RemoveAll(item => !browsersEnabled.Contains(item.Identity));
				}

				return _installedBrowsers;
			}
		}

		public void ResetBrowsers()
		{
			// Both caches are cleared because the default is chosen from the installed list. The
			// next get rereads the settings and detects the browsers again.
			_installedBrowsers = null;
			_defaultBrowser = null;
		}

		public BrowserEntry FindBrowser(string browserId)
		{
			return BrowserHelper.FindNamedBrowser(InstalledBrowsers, browserId);
		}

		void IScopeApplication.InitialiseApplication()
		{
		}

		void IScopeApplication.StartApplication()
		{
			Messenger.Start<TaskCopyBrowserIntegration>();
			StartLoadLandingZone();
		}

		void IScopeApplication.CloseApplication(Exception expError)
		{
			// The watcher is unhooked first, so no more rebuilds are queued while the rest is torn
			// down.
			if (_fileSystemWatcher != null)
			{
				_fileSystemWatcher.Changed -= OnChanged;
				_fileSystemWatcher.Dispose();
				_fileSystemWatcher = null;
			}

			if (_aquisitionManager != null)
			{
				_aquisitionManager.Dispose();
				_aquisitionManager = null;
			}

			// This static reference is cleared before the document it points to is disposed.
			DocumentMacrosLZ.LandingZone = null;

			if (_linkerDocumentLZ != null)
			{
				_linkerDocumentLZ.Dispose();
				_linkerDocumentLZ = null;
			}

			if (_mruFiles != null)
			{
				// The handler is detached so the list can be dropped without triggering saves. The
				// list is not saved again here.
				_mruFiles.CollectionChanged -= _mruFiles_CollectionChanged;
				_mruFiles = null;
			}
		}

		//Event Handlers
		//--------------

		private void _mruFiles_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			SaveFiles();
		}


		//Load/Save
		//---------

		private void LoadFiles()
		{
			General.MRUFileListRead(ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings, MRU_SETTING_NAME, _mruFiles);
		}

		private void SaveFiles()
		{
			General.MRUFileListWrite(ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().UserSettings, MRU_SETTING_NAME, _mruFiles);
		}

		//Helpers
		//-------

		private void StartLoadLandingZone()
		{
			IAppEnvironmentService environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

			LoadLandingZoneMessage message = new LoadLandingZoneMessage
			{
				FilePath = environmentService.MakeUserSubDirectory("Landing Zone")
			};

			// The reply arrives through EndLoadLandingZoneAsync, which is not assumed to run on
			// the UI thread.
			Messenger.Start<TaskLoadLandingZone, LoadLandingZoneMessage, LoadLandingZoneReply>(message, EndLoadLandingZoneAsync);
		}

		/// <summary>
		/// Forwards the reply to the dispatcher, so the document, the watcher and the load state
		/// are all set on the UI thread.
		/// </summary>
		private void EndLoadLandingZoneAsync(ITracker<LoadLandingZoneReply> trackerLoad)
		{
			// Marshall response on to correct thread
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<LoadLandingZoneReply>>(EndLoadLandingZoneSync), trackerLoad);
		}

		private void EndLoadLandingZoneSync(ITracker<LoadLandingZoneReply> trackerLoad)
		{
			try
			{
				IAppEnvironmentService environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

				// If any step in this block throws, the error is logged below and the steps after
				// it, such as creating the watcher and the first link build, are skipped.
				LoadLandingZoneReply reply = trackerLoad.Result;

				string strBaseFolder = environmentService.MakeUserSubDirectory("Browser Links");

				_linkerDocumentLZ = reply.LandingZone;
				DocumentMacrosLZ.LandingZone = reply.LandingZone;

				_fileSystemWatcher = new System.IO.FileSystemWatcher(strBaseFolder, "*.json");

				// Only last-write changes to .json files directly in the Browser Links folder
				// raise Changed.
				_fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
				_fileSystemWatcher.Changed += OnChanged;

				_fileSystemWatcher.EnableRaisingEvents = true;

				// The first build runs right away, so links written before the watcher existed are
				// also picked up.
				StartLoadBrowserLinks();
			}
			catch (Exception exp)
			{
				AppLog.Output.WriteError("Browser Integration Monitor", exp);
			}
		}

		private void StartLoadBrowserLinks()
		{
			// While a build is running, further requests only set the retry flag. Example: three
			// file changes during one build lead to exactly one more build after it ends.
			if (_trakerLinkLoad != null)
			{
				_retryLinkLoad = true;
				return;
			}

			IAppEnvironmentService environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

			_trakerLinkLoad = _linkerDocumentLZ.AsyncUpdate.StartConstructBrowserLinks(environmentService.MakeUserSubDirectory("Browser Links"), string.Empty, string.Empty, EndLoadBrowserLinksAsync);
		}

		private void EndLoadBrowserLinksAsync(ITracker<Engine.Actions.Update.Construct.ConstructBrowserLinksResult> trackerLoad)
		{
			// Marshall response on to correct thread
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<Engine.Actions.Update.Construct.ConstructBrowserLinksResult>>(EndLoadBrowserLinksSync), trackerLoad);
		}

		private void EndLoadBrowserLinksSync(ITracker<Engine.Actions.Update.Construct.ConstructBrowserLinksResult> trackerLoad)
		{
			// The build result is not inspected. Clearing the tracker first lets the retry call
			// start a new build instead of just setting the flag again.
			_trakerLinkLoad = null;
			if (_retryLinkLoad)
			{
				_retryLinkLoad = false;
				StartLoadBrowserLinks();
			}
		}

		private void OnChanged(object source, FileSystemEventArgs e)
		{
			// FileSystemWatcher raises Changed on a worker thread, so the request is moved to the
			// dispatcher, where the tracker and the retry flag are handled.
			Application.Current.Dispatcher.BeginInvoke(new Action<FileSystemEventArgs>(OnChangedSync), e);
		}

		private void OnChangedSync(FileSystemEventArgs e)
		{
			StartLoadBrowserLinks();
		}
	}
}
