using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Linker.Engine.Actions.Exchange.Import.General;
using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Model;
using Linker.WPFGUI.Services;
using Linker.WPFGUI.WindowViewModel.Import.Params;
using Linker.WPFGUI.WindowViewModel.Shared;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Collections;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace Linker.WPFGUI.WindowViewModel.Import
{
	/// <summary>
	/// Dialog view model of the site import: fetches the site's page, extracts its links and keeps
	/// those on the same host, which "Import" hands back through the parameters.
	/// </summary>
	public class WindowImportSiteModel : LinkerWindowViewModel
	{
		private ImportParamsSite _importParams;
		private string _strSiteURL;
		private LinkExCollection _listLinks;
		private ITracker _trackerScan;
		private string _strImportMessage = string.Empty;
		private RelayCommand _relayCmdScan;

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
			_SetTracker(resources.AquisitionManager.FetchPage(_strSiteURL, AsyncFetchPageComplete));
		}

		private bool ActionCanScan(object objParams)
		{
			return _trackerScan == null && Uri.TryCreate(_strSiteURL, UriKind.Absolute, out Uri uriSite) && (uriSite.Scheme == Uri.UriSchemeHttp || uriSite.Scheme == Uri.UriSchemeHttps);
		}

		private void AsyncFetchPageComplete(ITracker tracker)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker>(SyncFetchPageComplete), tracker);
		}

		/// <summary>
		/// The fetched page is handed to the engine's web page extraction.
		/// </summary>
		private void SyncFetchPageComplete(ITracker tracker)
		{
			if (tracker != _trackerScan)
				return;

			_SetTracker(null);

			if (tracker.Result is ResultFetchTextBuffer result)
			{
				string strURL = result.ResponseURL;
				string strText = result.TextBuffer.ToString();
				result.Dispose();

				_SetTracker(AsyncExchangeShared.StartImportExtract(new string[] { strURL }, strText, ImportSource.WebPage, AsyncImportExtractComplete));
			}
			else
			{
				ImportMessage = "The site could not be read.";
			}
		}

		private void AsyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action<ITracker<ImportExtractResult>>(SyncImportExtractComplete), tracker);
		}

		/// <summary>
		/// Only links on the site's own host are kept.
		/// </summary>
		private void SyncImportExtractComplete(ITracker<ImportExtractResult> tracker)
		{
			if (tracker != _trackerScan)
				return;

			_SetTracker(null);

			LinkExCollection linksFound = tracker.Result?.Links;
			if (linksFound == null || !Uri.TryCreate(_strSiteURL, UriKind.Absolute, out Uri uriSite))
			{
				ImportMessage = "No links found.";
				return;
			}

			LinkExCollection linksSite = new LinkExCollection();
			foreach (LinkEx link in linksFound.Where(link => Uri.TryCreate(link.PageURL, UriKind.Absolute, out Uri uriLink) && string.Equals(uriLink.Host, uriSite.Host, StringComparison.OrdinalIgnoreCase)))
				linksSite[link.PageURL].Name = link.Name;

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
