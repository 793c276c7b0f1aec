using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Linker.Engine.AsyncOperation.SiteScan;
using Linker.Engine.AsyncOperation.SiteScan.Events;
using Linker.Engine.AsyncOperation.SiteScan.Extras;
using Linker.Engine.Exchange.Model;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Import.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;

namespace Linker.WPFGUI.WindowViewModel.Import
{
	/// <summary>
	/// Dialog view model of the site import: scans the site from its start page, following its
	/// links on the same host, and the pages found are what "Import" hands back through the
	/// parameters.
	/// </summary>
	public class WindowImportSiteModel : LinkerWindowViewModel
	{
		private ImportParamsSite _importParams;
		private string _strSiteURL;
		private LinkExCollection _listLinks;
		private ITracker _trackerScan;
		private string _strImportMessage = string.Empty;
		private RelayCommand _relayCmdScan;

		/// <summary>
		/// The most pages a scan fetches.
		/// </summary>
		private const int ScanPageLimit = 500;

		public WindowImportSiteModel()
		{
			_strSiteURL = ViewSettings.GetValue("SiteURL", string.Empty);
		}

		protected override void DisposeObject()
		{
			Parameters = null;
			base.DisposeObject();
		}

		public ImportParamsSite Parameters
		{
			get { return _importParams; }
			set
			{
				if (!object.Equals(_importParams, value))
				{
					_trackerScan?.Cancel();
					_importParams = value;
					SiteLinks = null;
				}
			}
		}

		/// <summary>
		/// The address of the site; a new address drops the links found before.
		/// </summary>
		public string SiteURL
		{
			get { return _strSiteURL; }
			set
			{
				if (this.SetAndNotify(ref _strSiteURL, value))
					SiteLinks = null;
			}
		}

		/// <summary>
		/// The links found on the site; null before a scan.
		/// </summary>
		public LinkExCollection SiteLinks
		{
			get { return _listLinks; }
			private set
			{
				_listLinks = value;
				RaisePropertyChanged(nameof(SiteLinks));
				ImportMessage = _listLinks == null ? string.Empty : $"{_listLinks.Count} links found.";
			}
		}

		public string ImportMessage
		{
			get { return _strImportMessage; }
			set { this.SetAndNotify(ref _strImportMessage, value); }
		}

		public bool IsScanning
		{
			get { return _trackerScan != null; }
		}

		public RelayCommand CommandScan
		{
			get { return _relayCmdScan ?? (_relayCmdScan = new RelayCommand(ActionScan, ActionCanScan)); }
		}

		public bool? CompleteOperation(string parameter)
		{
			ViewSettings["SiteURL"] = _strSiteURL;

			if (parameter == "Import")
			{
				_importParams.LinksChecked = new ReadOnlySet<LinkEx>(_listLinks, true);
				return true;
			}

			_trackerScan?.Cancel();
			return false;
		}

		/// <summary>
		/// "Import" needs a finished scan that found links.
		/// </summary>
		public bool CanCompleteOperation(string parameter)
		{
			return parameter != "Import" || (_trackerScan == null && _listLinks != null && _listLinks.Count > 0);
		}

		private void ActionScan(object objParams)
		{
			SiteLinks = null;
			ImportMessage = "Scanning " + _strSiteURL;

			ILinkerResourceService resources = ZoneApplication.Current.Services.Locate<ILinkerResourceService>();
			SiteScanner siteScanner = new SiteScanner(new LinkScanParams(_strSiteURL, ScanPageLimit));
			siteScanner.PageUpdate += AsyncScanPageUpdate;
			_SetTracker(siteScanner.StartScan(resources.AquisitionManager, AsyncScanComplete));
		}

		private bool ActionCanScan(object objParams)
		{
			return _trackerScan == null && Uri.TryCreate(_strSiteURL, UriKind.Absolute, out Uri uriSite) && (uriSite.Scheme == Uri.UriSchemeHttp || uriSite.Scheme == Uri.UriSchemeHttps);
		}

		/// <summary>
		/// Raised on the fetch threads for each page found.
		/// </summary>
		private void AsyncScanPageUpdate(object sender, PageUpdateEventArgs e)
		{
			int intPages = ((SiteScanner)sender).Report.Pages.Count;
			Application.Current.Dispatcher.BeginInvoke(new Action(() => { if (_trackerScan != null) ImportMessage = $"Scanning: {intPages} pages found."; }));
		}

		private void AsyncScanComplete(ITracker tracker)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker>(SyncScanComplete), tracker);
		}

		/// <summary>
		/// The pages of the site that answered become the links to import.
		/// </summary>
		private void SyncScanComplete(ITracker tracker)
		{
			if (tracker != _trackerScan)
				return;

			_SetTracker(null);

			LinkExCollection linksSite = new LinkExCollection();
			foreach (SitePage sitePage in ((SiteScanner)tracker.Result).Report.Pages.Where(page => page.PageStatus == SitePage.Status.Exiting))
				linksSite[sitePage.URL].Name = sitePage.Name;

			SiteLinks = linksSite;
		}

		private void _SetTracker(ITracker tracker)
		{
			_trackerScan = tracker;
			RaisePropertyChanged(nameof(IsScanning));
			CommandManager.InvalidateRequerySuggested();
		}
	}
}
