/*
 * Checks for cached local file handles and lets the user pick which to restore through the
 * file-recover dialog. The chosen handles are restored, then every fetched handle is cleared. The
 * shutdown mode is held at explicit while the dialog runs.
 */
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.Interfaces;
using System.Collections.Generic;
using System.Windows;


namespace Linker.WPFGUI.Macro
{
    partial class DocumentFileMacros
    {


		public static void RecoveryFiles_Check(IViewManagerService viewManager)
        {
            #region - Retrieve existing file handles
            // FetchExisting receives a callback that reports whether a given file name is open in
            // a main window. With no handles, the method returns before touching the shutdown
            // mode.
            List<Linker.Engine.Document.FileCache.LocalFileHandle> handles = Linker.Engine.Document.FileCache.LocalFileHandle.FetchExisting(strFileName => Document_IsFileOpen(viewManager, strFileName));
            if (handles.Count == 0)
                return;
            #endregion

            try
            {
                #region - Prepare the import
                // This is the same guard as the exchange import: the process stays up while the
                // dialog is shown, and the finally block sets OnLastWindowClose.
                Application.Current.ShutdownMode =
                    System.Windows.ShutdownMode.OnExplicitShutdown;

                Linker.WPFGUI.WindowViewModel.FileRecover.Params.FileRecoverParams exportParams = new WindowViewModel.FileRecover.Params.FileRecoverParams()
                {
                    ExistingHandles = handles,

                };
                #endregion

                #region - Ask user what to import, and how
                if (viewManager.ShowViewInline<Linker.WPFGUI.WindowViewModel.FileRecover.WindowFileRecoverModel>(
                  null,
                  re =>
                  {
                      re.Parameters = exportParams;
                  }) == true)
                {
                    #region - Start importing selected handles back into document
                    foreach (Linker.Engine.Document.FileCache.LocalFileHandle importHandle in exportParams.SelectedHandles)
                        importHandle.RestoreCachedCopy();
                    #endregion
                }
                #endregion

                #region - Clear handles
                // ClearHandles is given every fetched handle, not only SelectedHandles, and also
                // runs when the dialog is cancelled. An exception from RestoreCachedCopy skips it.
                Linker.Engine.Document.FileCache.LocalFileHandle.ClearHandles(handles);
                #endregion

            }
            finally
            {
                Application.Current.ShutdownMode =
                  System.Windows.ShutdownMode.OnLastWindowClose;
            }
        }


    }
}
