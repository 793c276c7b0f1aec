/*
 * Hosts a WPF WebBrowser in a user control and routes page interaction through the LinkBrowseModel
 * held in DataContext. Copy, SelectAll and SelectNone are bound on the control and forwarded to
 * the matching view model commands. Before each navigation the handlers come off the old MSHTML
 * document and ViewModel.HTMLDocument is cleared. When loading finishes, the new document is
 * stored there and its click, context menu and selection events are hooked. Clicks on qualifying
 * links and on images become ViewModel.NavigateTo calls instead of browser navigation, and right
 * clicks set ViewModel.ContextLink before opening the browser control's WPF context menu.
 */
using mshtml;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Linker.WPFGUI.WindowViewModel.Main.PanelLink;
using WelmeLio.ApplicationCore.WPF.Commands;

namespace Linker.WPFGUI.WindowView.Main.PanelLink
{
    /// <summary>
    /// Interaction logic for LinkBrowse.xaml
    /// </summary>
    public partial class LinkBrowse : UserControl, IViewModelContainer
    {
        /// <summary>
        /// Built on the first read of RoutedCommandBindings and reused after that.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;
        #region CommandBindings
        /// <summary>
        /// Each binding forwards its routed command to the view model command of the same role. The
        /// constructor adds these bindings to this control, so they run whenever the command's
        /// route passes through it.
        /// </summary>
        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                if (_routedCommandBindings == null)
                    _routedCommandBindings = new CommandBindingCollection
                    {
                        new CommandBinding(ApplicationCommands.Copy
                            , ActionCopy, CanCopy),

                        new CommandBinding(CoreCommands.SelectAll
                            , ActionSelectAll, CanSelectAll),

                        new CommandBinding(CoreCommands.SelectNone
                            , ActionSelectNone, CanSelectNone),

                };
                return _routedCommandBindings;
            }
        }
        private void ActionCopy(object sender, ExecutedRoutedEventArgs e)
        {
            // With no LinkBrowseModel in DataContext, the command does nothing.
            if (ViewModel == null) return;
            ViewModel.CommandCopy.Execute(e.Parameter);
        }
        private void CanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Returning without setting CanExecute leaves it false, so the command shows disabled
            // until a view model is present; the other Can handlers here work the same way.
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandCopy.CanExecute(e.Parameter);
        }
        private void ActionSelectAll(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandSelectAll.Execute(e.Parameter);
        }
        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectAll.CanExecute(e.Parameter);
        }
        private void ActionSelectNone(object sender, ExecutedRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            ViewModel.CommandSelectNone.Execute(e.Parameter);
        }
        private void CanSelectNone(object sender, CanExecuteRoutedEventArgs e)
        {
            if (ViewModel == null) return;
            e.CanExecute = ViewModel.CommandSelectNone.CanExecute(e.Parameter);
        }
        #endregion
        public LinkBrowse()
        {
            InitializeComponent();
            // Without this, the Copy, SelectAll and SelectNone handlers above are never attached
            // to the control.
            this.CommandBindings.AddRange(RoutedCommandBindings);

            // Sets the embedded browser silent right away; HideScriptErrors defers itself if the
            // COM browser isn't created yet.
            HideScriptErrors(this.browserSource, true);
        }
        /// <summary>
        /// Null when DataContext is unset or of another type; the command handlers check for that.
        /// </summary>
        public LinkBrowseModel ViewModel => DataContext as LinkBrowseModel;

        /// <summary>
        /// Same object as ViewModel, typed as BaseViewModel for IViewModelContainer.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as LinkBrowseModel;
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Taking focus on a click puts this control on the route of keyboard-invoked routed
            // commands such as Copy.
            this.Focus();
            base.OnMouseDown(e);
        }
        #region Events
        private void browserSource_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (ViewModel == null) return;
            // Unhooks the page being left before the browser replaces it, so its handlers stop
            // firing. The stored document then stays null until LoadCompleted sets the new one.
            HookBrowserEvents(ViewModel.HTMLDocument, false);

            ViewModel.HTMLDocument = null;
        }
        private void browserSource_LoadCompleted(object sender, NavigationEventArgs e)
        {
            if (ViewModel == null) return;
            // A document that isn't IHTMLDocument2 is stored as null, and HookBrowserEvents
            // ignores it.
            this.ViewModel.HTMLDocument = this.browserSource.Document as IHTMLDocument2;
            HookBrowserEvents(ViewModel.HTMLDocument, true);

        }
        #endregion
        #region Browser Methods

        /// <summary>
        /// Attaches (bHook) or detaches the click, context menu and selection handlers on the
        /// document's events; a document that raises none is left alone.
        /// </summary>
        private void HookBrowserEvents(IHTMLDocument2 htmlDocument, bool bHook)
        {
            HTMLDocumentEvents2_Event documentEvents = htmlDocument as HTMLDocumentEvents2_Event;
            if (documentEvents == null) return;

            // Detaching first means hooking the same document twice still leaves one subscription
            // of each handler.
            documentEvents.onclick -= documentEvents_onClick;
            documentEvents.oncontextmenu -= documentEvents_onContextMenu;
            documentEvents.onselectionchange -= documentEvents_onselectionchange;
            if (!bHook) return;

            documentEvents.onclick += documentEvents_onClick;
            documentEvents.oncontextmenu += documentEvents_onContextMenu;
            documentEvents.onselectionchange += documentEvents_onselectionchange;
        }

        /// <summary>
        /// Returns false once it has navigated, which stops the browser's own click action; returns
        /// true to let the page handle the click normally.
        /// </summary>
        private bool documentEvents_onClick(IHTMLEventObj e)
        {
            if (!this.IsFocused)
            {
                this.Focus();
                ViewModel.CheckCommands();
            }

            // Walks up from the clicked node, so a click on text or an image inside an anchor
            // still finds that anchor; the cast gives null when none is found.
            var clicked = (HTMLAnchorElement)FindParentOfType(e.srcElement, "a");
            if (clicked != null)
            {
                string strNewLink = CleanWebBrowerLink(clicked.href);
                // A link that fails this URLHelper test is not navigated here, and control falls
                // through to the image check below.
                if (!WelmeLio.Core.WEB.Common.URLHelper.IsSpecialOrInternalLink(strNewLink) || WelmeLio.Core.WEB.Common.URLHelper.IsInternalLink(strNewLink))
                {
                    NavigateTo(strNewLink);
                    return false; // cancel event bubble
                }
            }

            // Only reached when no qualifying anchor was handled, so an image inside a
            // non-qualifying anchor navigates to the image's src.
            var clickedImage = e.srcElement as IHTMLImgElement;
            if (clickedImage != null)
            {
                string strNewLink = CleanWebBrowerLink(clickedImage.src);
                NavigateTo(strNewLink);
                return false; // cancel event bubble
            }
            return true;
        }
        private bool documentEvents_onContextMenu(IHTMLEventObj e)
        {
            // Stays empty unless a qualifying anchor is under the pointer, so every right click
            // resets ContextLink.
            string linkpath = string.Empty;
            if (!this.IsFocused)
            {
                this.Focus();
                ViewModel.CheckCommands();
            }

            var clicked = (HTMLAnchorElement)FindParentOfType(e.srcElement, "a");
            if (clicked != null)
            {
                string strNewLink = CleanWebBrowerLink(clicked.href);
                if (!WelmeLio.Core.WEB.Common.URLHelper.IsSpecialOrInternalLink(strNewLink) || WelmeLio.Core.WEB.Common.URLHelper.IsInternalLink(strNewLink))
                {
                    linkpath = strNewLink;
                }
            }
            this.ViewModel.ContextLink = linkpath;
            if (browserSource.ContextMenu != null)
            {
                // Opens the browser control's WPF menu positioned against this control; returning
                // false below suppresses the browser's own menu.
                this.browserSource.ContextMenu.PlacementTarget = this;
                this.browserSource.ContextMenu.IsOpen = true;
            }

            return false;
        }
        private void documentEvents_onselectionchange(IHTMLEventObj pEvtObj)
        {
            ViewModel.CheckCommands();
        }
        /// <summary>
        /// Checks the start element itself, then each ancestor in turn. The case-insensitive match
        /// lets an upper-case "A" tagName match "a". Returns null once past the root.
        /// </summary>
        private IHTMLElement FindParentOfType(IHTMLElement elementSource, string strTag)
        {
            IHTMLElement elementParent = elementSource;

            while (elementParent != null)
            {
                if (string.Compare(elementParent.tagName, strTag, StringComparison.OrdinalIgnoreCase) == 0)
                    return elementParent;

                elementParent = elementParent.parentElement;
            }
            return null;

        }
        private void NavigateTo(string strURL)
        {
            ViewModel.NavigateTo(strURL);

        }
        /// <summary>
        /// For example, "about:blank#top" becomes "#top" and "about:page.htm" becomes "page.htm";
        /// any other link is returned unchanged.
        /// </summary>
        private string CleanWebBrowerLink(string strURL)
        {
            string strPrefixAbout = "about:";
            string strFullPrefixAbout = strPrefixAbout + "blank";

            // The longer prefix is tested first; otherwise "about:blankpage.htm" would lose only
            // "about:" and keep "blankpage.htm" instead of becoming "page.htm".
            if (strURL.StartsWith(strFullPrefixAbout, StringComparison.OrdinalIgnoreCase))
                strURL = strURL.Remove(0, strFullPrefixAbout.Length);
            else if (strURL.StartsWith(strPrefixAbout, StringComparison.OrdinalIgnoreCase))
                strURL = strURL.Remove(0, strPrefixAbout.Length);

            return strURL;

        }
        /// <summary>
        /// Reaches the COM browser behind WebBrowser through its non-public _axIWebBrowser2 field
        /// and sets its Silent property by reflection; when true, Silent suppresses script error
        /// dialogs. If the field isn't found, it returns without doing anything.
        /// </summary>
        public void HideScriptErrors(WebBrowser wb, bool hide)
        {
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            // The COM object does not exist before the control has loaded, so the call is repeated
            // from the Loaded event.
            if (objComWebBrowser == null)
            {
                wb.Loaded += (o, s) => HideScriptErrors(wb, hide); //In case we are to early
                return;
            }
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { hide });
        }

        #endregion
    }
}
