/*
 * Hosts a WebBrowser that shows a link's page and connects it to the LinkContentModel in the
 * DataContext. The Copy, SelectAll and SelectNone routed commands are bound on the control and
 * passed on to the model's commands. Each time a page finishes loading, the model receives the
 * page's HTML document, and click, context-menu and selection handlers are attached to it. Before
 * the next navigation those handlers are detached and the document is cleared. Clicks on links and
 * images become navigation through the model, and right-clicks open the WPF context menu after
 * recording the link in ContextLink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using WelmeLio.ApplicationCore.WPF.Commands;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;

namespace Linker.WPFGUI.WindowView.Main.PanelLink {
	/// <summary>
	/// Interaction logic for LinkContent
	/// </summary>
	public partial class LinkContent : UserControl, IViewModelContainer {

		#region Private Variables
		/// <summary>
		/// Created once, on the first read of RoutedCommandBindings.
		/// </summary>
		CommandBindingCollection _routedCommandBindings;
		#endregion

		#region Constructors

		public LinkContent() {
			InitializeComponent();

			// The bindings sit on this control, so these commands only reach them when focus is
			// inside it; the mouse and document handlers below move focus here for that reason.
			this.CommandBindings.AddRange(RoutedCommandBindings);
			// Major for disguising the javascript errors
			HideScriptErrors(browserSource, true);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Null when the DataContext is not a LinkContentModel; every handler below then returns
		/// without acting, and the CanExecute handlers leave CanExecute at its default of false.
		/// </summary>
		public LinkContentModel ViewModel
		{
			get { return this.DataContext as LinkContentModel; }
		}

		public BaseViewModel LocalViewModel
		{
			get { return this.DataContext as LinkContentModel; }
		}

		public CommandBindingCollection RoutedCommandBindings {
			get {
				if (_routedCommandBindings == null) {
					_routedCommandBindings = new CommandBindingCollection {
						new CommandBinding(ApplicationCommands.Copy, ActionCopy, CanCopy),
						new CommandBinding(CoreCommands.SelectAll, ActionSelectAll, CanSelectAll),
						new CommandBinding(CoreCommands.SelectNone, ActionSelectNone, CanSelectNone),
					};
				}

				return _routedCommandBindings;
			}
		}

		#endregion

		#region Private Functionality

		void ActionCopy(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandCopy.Execute(e.Parameter);
		}

		void CanCopy(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
		}

		void ActionSelectAll(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandSelectAll.Execute(e.Parameter);
		}

		void CanSelectAll(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
		}

		void ActionSelectNone(object sender, ExecutedRoutedEventArgs e) {
			if (ViewModel == null) return;

			ViewModel.CommandSelectNone.Execute(e.Parameter);
		}

		void CanSelectNone(object sender, CanExecuteRoutedEventArgs e) {
			if (ViewModel == null) return;

			e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
		}

		#endregion

		#region Event Override

		protected override void OnMouseDown(MouseButtonEventArgs e) {
			Focus();

			base.OnMouseDown(e);
		}

		#endregion

		private void browserSource_Navigating(object sender, NavigatingCancelEventArgs e) {
			if (ViewModel == null) return;

			// Detaches from the page being left before the model drops it, so the old document
			// keeps no handlers pointing into this control.
			HookBrowserEvents(ViewModel.HTMLDocument, false);
			ViewModel.HTMLDocument = null;
		}

		private void browserSource_LoadCompleted(object sender, NavigationEventArgs e) {
			if (ViewModel == null) return;

			// The document is only read once loading is complete; a document that is not an
			// IHTMLDocument2 yields null, and HookBrowserEvents then does nothing.
			this.ViewModel.HTMLDocument = browserSource.Document as mshtml.IHTMLDocument2;
			HookBrowserEvents(ViewModel.HTMLDocument, true);
		}



		/// <summary>
		/// Attaches (bHook) or detaches the click, context menu and selection handlers on the
		/// document's events; a document that raises none is left alone.
		/// </summary>
		private void HookBrowserEvents(mshtml.IHTMLDocument2 htmlDocument, bool bHook) {
			mshtml.HTMLDocumentEvents2_Event documentEvents = htmlDocument as mshtml.HTMLDocumentEvents2_Event;
			if (documentEvents == null) return;

			// Removing first means hooking the same document again never adds the handlers twice;
			// with bHook false the method stops after the removal.
			documentEvents.onclick -= documentEvents_onClick;
			documentEvents.oncontextmenu -= documentEvents_onContextMenu;
			documentEvents.onselectionchange -= documentEvents_onselectionchange;
			if (!bHook) return;

			documentEvents.onclick += documentEvents_onClick;
			documentEvents.oncontextmenu += documentEvents_onContextMenu;
			documentEvents.onselectionchange += documentEvents_onselectionchange;
		}

		private bool documentEvents_onClick(mshtml.IHTMLEventObj e) {

			// Need to focus our own usercontol if it isn't yet focused, as it may not be the parent!
			if (!IsFocused) {
				Focus();
				ViewModel.CheckCommands();
			}


			mshtml.HTMLAnchorElement anchor;

			// A click on text or an image inside a link still finds the enclosing a element.
			anchor = (mshtml.HTMLAnchorElement)FindParentOfType(e.srcElement, "a");

			if (anchor != null) {
				string tempUrl = CleanWebBrowerLink(anchor.href);

				// Ordinary links and internal links go to the model's NavigateTo, and false is
				// returned so the browser does not follow them itself; other special links fall
				// through to the image check.
				if (!URLHelper.IsSpecialOrInternalLink(tempUrl) || URLHelper.IsInternalLink(tempUrl)) {
					NavigateTo(tempUrl);
					return false;
				}
			}

			mshtml.IHTMLImgElement img;

			img = e.srcElement as mshtml.IHTMLImgElement;

			// An image outside such a link navigates to its own source; any other click returns
			// true and is left to the browser.
			if (img != null) {
				string tempUrl = CleanWebBrowerLink(img.src);

				NavigateTo(tempUrl);
				return false;
			}

			return true;
		}



		private bool documentEvents_onContextMenu(mshtml.IHTMLEventObj e) {
			string results = string.Empty;

			// Need to focus our own usercontol if it isn't yet focused, as it may not be the parent!
			if (!IsFocused) {
				Focus();
				ViewModel.CheckCommands();
			}

			mshtml.HTMLAnchorElement anchor;

			anchor = (mshtml.HTMLAnchorElement)FindParentOfType(e.srcElement, "a");

			if (anchor != null) {
				string tempUrl = CleanWebBrowerLink(anchor.href);

				if (!URLHelper.IsSpecialOrInternalLink(tempUrl) || URLHelper.IsInternalLink(tempUrl)) {
					results = tempUrl;
				}
			}

			// ContextLink is set to the qualifying link under the pointer, or to empty when there
			// is none, before the menu opens.
			ViewModel.ContextLink = results;

			if (browserSource.ContextMenu != null) {
				browserSource.ContextMenu.PlacementTarget = this;
				browserSource.ContextMenu.IsOpen = true;
			}

			// False is returned even when no menu is set, so the browser's own context menu is
			// never shown.
			return false;
		}

		private void documentEvents_onselectionchange(mshtml.IHTMLEventObj pEvtObj) {
			ViewModel.CheckCommands();
		}

		private mshtml.IHTMLElement FindParentOfType(mshtml.IHTMLElement elementSource, string strTag) {

			// Walks from the element itself up through its parents and compares tag names without
			// regard to case; it returns the element itself when that matches, and null once it
			// passes the root.
			for (mshtml.IHTMLElement element = elementSource; element != null; element = element.parentElement) {
				if (string.Compare(element.tagName, strTag, StringComparison.OrdinalIgnoreCase) == 0) {
					return element;
				}
			}

			return null; // Not found
		}

		private void NavigateTo(string strURL) {
			ViewModel.NavigateTo(strURL);
		}

		private string CleanWebBrowerLink(string strURL) {
			string about = "about:";
			string aboutBlank = "about:blank";

			// about:blank is tested first because the shorter about: prefix would also match it
			// and leave blank at the front. For example, about:blank#top becomes #top and
			// about:page.html becomes page.html; other URLs come back unchanged.
			if (strURL.StartsWith(aboutBlank, StringComparison.OrdinalIgnoreCase)) {
				// Removed the blank from the front of the URL
				strURL = strURL.Remove(0, aboutBlank.Length);
			} else if (strURL.StartsWith(about, StringComparison.OrdinalIgnoreCase)) {
				// Removed the about: from the front of the URL
				strURL = strURL.Remove(0, about.Length);
			}

			return strURL;
		}

		public void HideScriptErrors(WebBrowser wb, bool hide) {
			// Reaches the ActiveX browser behind the WPF control through a private field and sets
			// its Silent property, which suppresses script error dialogs when hide is true.
			var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			// If the field is not present, the call does nothing.
			if (fiComWebBrowser == null) return;

			var objComWebBrowser = fiComWebBrowser.GetValue(wb);
			// The ActiveX object may not exist yet when the constructor runs, so the call is
			// repeated on Loaded.
			if (objComWebBrowser == null) {
				wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
				return;
			}

			objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
		}

	}
}
