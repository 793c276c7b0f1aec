/*
 * Queries over the open main windows plus a banner helper. Each query looks up WindowMainModel
 * instances through the view manager, and the message method maps a model back to its WindowMain
 * view to show text on it.
 */
using Linker.WPFGUI.WindowView.Import;
using Linker.WPFGUI.WindowView.Main;
using Linker.WPFGUI.WindowViewModel.Import;
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.Interfaces;
using System.Windows;


namespace Linker.WPFGUI.Macro
{
    partial class DocumentFileMacros
    {
        #region - Window searching

        public static bool Document_HasWindowOpen(IViewManagerService viewManager)
        {
            return viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => true) != null;
        }

        /// <summary>
        /// Paths are compared as plain strings ignoring case, so "C:\A.linker" and "c:\a.LINKER"
        /// match, but a relative and a full path to the same file do not.
        /// </summary>
        public static bool Document_IsFileOpen(IViewManagerService viewManager, string fileName)
        {
            return viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.Equals(m.CurrentDocumentFile, fileName, System.StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        #endregion

        #region - Message banner display

        public static void Document_ShowMessage(IViewManagerService viewManager, Linker.WPFGUI.WindowViewModel.Main.WindowMainModel mainModel, string message)
        {
            Linker.WPFGUI.WindowView.Main.WindowMain windowMain = viewManager.FindModelsView<Linker.WPFGUI.WindowView.Main.WindowMain>(mainModel);
            // If the model has no window, the message is dropped silently.
            if( windowMain != null)
            {
                BannerHelper.UpdateBannerMessage( windowMain, message);
            }
        }

        #endregion


    }
}
