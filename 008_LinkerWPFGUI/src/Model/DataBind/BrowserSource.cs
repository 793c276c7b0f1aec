/*
 * Wraps a BrowserEntry for data binding. Its text fields pass through unchanged, and its icon file
 * becomes a WPF image the first time the icon is requested. BrowserSourceAction adds a
 * RelayCommand that is built lazily. The command forwards its execute and can-execute calls to
 * delegates supplied by the creator, and each call receives this entry along with the command
 * parameter, so one handler can serve a whole list of browsers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Linker.Engine.Helper;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Windows.API.Helper;


namespace Linker.WPFGUI.Model.DataBind
{
	public class BrowserSource
	{
		private readonly BrowserEntry _browserEntry;
		private ImageSource _imageIcon;

		public BrowserSource(BrowserEntry browserEntry)
		{
			_browserEntry = browserEntry;
		}

		public string Identity { get { return _browserEntry.Identity; } }
		public string Name { get { return _browserEntry.Name; } }
		public string ShellPrefix { get { return _browserEntry.ShellPrefix; } }
		public string Path { get { return _browserEntry.Path; } }
		public string IconPath { get { return _browserEntry.IconPath; } }
		public string Version { get { return _browserEntry.Version; } }

		public BrowserEntry BrowserEntry { get { return _browserEntry; } }

		/// <summary>
		/// The image is worked out on the first get and cached in _imageIcon. The fallback resource
		/// is cached as well, so later gets return the stored image without reading the file again.
		/// </summary>
		public ImageSource Icon
		{
			get
			{
				if (_imageIcon == null)
				{
					if (!string.IsNullOrEmpty(_browserEntry.IconPath))
					{
						// The drawing icon is disposed as soon as the conversion ends.
						// Int32Rect.Empty and the empty size options copy the whole icon at its
						// own size.
						using (System.Drawing.Icon icon = Shell.ExtractIcon(_browserEntry.IconPath, false))
						{
							_imageIcon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon
							(
								icon.Handle,
								Int32Rect.Empty,
								System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions()
							);
						}
					}
				}

				// Reached when IconPath is null or empty, so every browser without its own icon
				// shows the shared imageEarthLink resource.
				if (_imageIcon == null)
					_imageIcon = (ImageSource) Application.Current.FindResource("imageEarthLink");

				return _imageIcon;
			}
		}
	}

	//-----------------

	public class BrowserSourceAction : BrowserSource
	{
		private readonly Action<BrowserEntry, object> _actionOpenLink;
		private readonly Func<BrowserEntry, object, bool> _funcCanOpenLink;

		private RelayCommand _relayCmdOpenLink;
		
		public BrowserSourceAction(BrowserEntry browserEntry, Action<BrowserEntry, object> actionOpenLink, Func<BrowserEntry, object, bool> funcCanOpenLink)
		: base(browserEntry)
		{
			this._actionOpenLink = actionOpenLink;
			this._funcCanOpenLink = funcCanOpenLink;
		}

		public RelayCommand CommandOpenLink
		{
			// Built on first access and reused after that, so bindings always see the same command
			// object for this entry.
			get { return _relayCmdOpenLink ?? (_relayCmdOpenLink = new RelayCommand(ActionOpenLink, ActionCanOpenLink)); }
		}

		private void ActionOpenLink(object objParam)
		{
			this._actionOpenLink(BrowserEntry, objParam);
		}

		private bool ActionCanOpenLink(object objParam)
		{
			return this._funcCanOpenLink(BrowserEntry, objParam);
		}
	}
}
