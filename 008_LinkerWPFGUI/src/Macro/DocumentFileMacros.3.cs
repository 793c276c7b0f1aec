/*
 * Routes document requests to main windows through the view manager. To open something, it first
 * looks for a window already showing that file or document, then for a main window with no current
 * file, and only then creates a new window with StartMode(false). Empty windows are therefore
 * reused before new ones appear. ExchangeFiles_Show runs an import dialog and then opens its
 * target, and Document_QuickStartFile creates a new document and queues imports into it.
 * Document_ListOpen supplies the open documents that the import parameters are built from.
 */
using Linker.Engine.Constant;
using Linker.WPFGUI.WindowView.Import;
using Linker.WPFGUI.WindowView.Main;
using Linker.WPFGUI.WindowViewModel.Import;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Linker.WPFGUI.Macro
{
    partial class DocumentFileMacros
    {
        /// <summary>
        /// The import flow for exchange files builds parameters, brings a main window forward and
        /// runs the import dialog inline. Only a true result opens the target document and starts
        /// the import. Whatever happens, the finally block sets the shutdown mode to
        /// OnLastWindowClose, not back to whatever mode was set on entry.
        /// </summary>
        public static void ExchangeFiles_Show(IViewManagerService viewManager, List<string> exchangeFiles)
        {
            try
            {
                #region - Prepare the import
                // With OnExplicitShutdown the application does not end when its last window
                // closes, so it keeps running while windows close and open around the dialog.
                Application.Current.ShutdownMode =
                    System.Windows.ShutdownMode.OnExplicitShutdown;

                // Document_ListOpen builds a new list at this moment, so documents opened after
                // this point are not part of the parameters.
                var importParams = new Linker.WPFGUI.WindowViewModel.Import.Params.ImportParamsExchange(
                    exchangeFiles,
                    Document_ListOpen(viewManager)
                );
                #endregion

                #region - Find our window that can take the json and export it
                // Prefer a main window without a current file and fall back to any main window. If
                // there is none, nothing is activated and the dialog still shows.
                WindowViewModel.Main.WindowMainModel toolbox = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));
                if (toolbox == null)
                    toolbox = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => true);

                if (toolbox != null)
                {
                    WindowMain parentWindow = viewManager.FindModelsView<Linker.WPFGUI.WindowView.Main.WindowMain>(toolbox);
                    if (parentWindow != null)
                        parentWindow.Activate();
                }
                #endregion

                #region - Ask user what to import, and how

                // Only an explicit true continues; any other result skips both opening and
                // importing.
                if (viewManager.ShowViewInline<WindowImportExchangeModel>(
                    null,
                    re =>
                    {
                        // The dialog receives the same importParams instance that is read
                        // afterwards, so whatever it records there is what the open and import
                        // steps use.
                        re.Parameters = importParams;
                    }) == true)
                {
                    // The target is opened before StartImportUpdate runs. Both Document_OpenFile
                    // overloads return early on a null or empty target, yet the import update is
                    // still started.
                    Document_OpenFile(viewManager, importParams.TargetDocument);
                    importParams.StartImportUpdate();
                }
                #endregion


            }
            finally
            {
                Application.Current.ShutdownMode =
                  System.Windows.ShutdownMode.OnLastWindowClose;
            }
        }


        #region - Window opening

        /// <summary>
        /// Opens a document file by path, and a missing or empty path returns silently. A window
        /// whose CurrentDocumentFile equals the path, compared ignoring case with the invariant
        /// culture, is simply shown again without reloading. For example, "C:\Links\a.linker"
        /// matches "c:\links\A.LINKER", but a relative path to the same file does not.
        /// </summary>
        public static void Document_OpenFile( IViewManagerService viewManager, string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
                return;

            if (System.IO.File.Exists(strFileName) == false)
                return;

            Linker.WPFGUI.WindowViewModel.Main.WindowMainModel mainWindow = null;

            mainWindow = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.Equals(m.CurrentDocumentFile, strFileName, StringComparison.InvariantCultureIgnoreCase));
            if (mainWindow != null)
            {
                viewManager.ShowViewExisting(mainWindow);
                return;
            }

            mainWindow = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));
            if (mainWindow == null)
            {
                mainWindow = viewManager.ShowView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(
                    null,
                    model =>
                    {
                        model.StartMode(false);
                    });
            }
            else
            {
                viewManager.ShowViewExisting(mainWindow);
            }

            mainWindow.Document_Open(strFileName);
        }

        /// <summary>
        /// The same flow for an in-memory document, except that the existing-window match compares
        /// the window's LinkerDocument with the given object using == rather than a file path.
        /// </summary>
        public static void Document_OpenFile(IViewManagerService viewManager, Linker.Engine.Document.LinkerDocument linkerDocument)
        {
            if (linkerDocument == null)
                return;

            Linker.WPFGUI.WindowViewModel.Main.WindowMainModel mainWindow = null;

            mainWindow = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => m.LinkerDocument == linkerDocument);
            if (mainWindow != null)
            {
                viewManager.ShowViewExisting(mainWindow);
                return;
            }

            mainWindow = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));
            if (mainWindow == null)
            {
                mainWindow = viewManager.ShowView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(
                    null,
                    model =>
                    {
                        model.StartMode(false);
                    });
            }
            else
            {
                viewManager.ShowViewExisting(mainWindow);
            }

            mainWindow.Document_Open(linkerDocument);
        }

        /// <summary>
        /// Creates a new document at the given path in an empty or newly created main window and
        /// returns that window model; an empty name returns null. Unlike Document_OpenFile, it
        /// checks neither whether the file exists nor whether another window already has it open.
        /// </summary>
        public static WindowViewModel.Main.WindowMainModel Document_NewFile(IViewManagerService viewManager, string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName))
                return null;

            WindowViewModel.Main.WindowMainModel mainWindow = null;

            mainWindow = viewManager.FindView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(m => string.IsNullOrEmpty(m.CurrentDocumentFile));
            if (mainWindow == null)
            {
                mainWindow = viewManager.ShowView<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>(
                    null,
                    model =>
                    {
                        model.StartMode(false);
                    });
            }
            else
            {
                viewManager.ShowViewExisting(mainWindow);
            }

            mainWindow.Document_New(strFileName);
            // StartNewDocumentVALMEMEX runs on the window's LinkerDocument only after Document_New
            // has been called on that window.
            mainWindow.LinkerDocument.AsyncUpdate.StartNewDocumentVALMEMEX();

            return mainWindow;
        }

        /// <summary>
        /// Starts a new document in the Personal folder, named by GetNextAvailableFileName from "My
        /// Bookmarks.linker". It then switches off the Application/LastFileAutoOpen user setting
        /// and queues imports from the Favorites folder and from any link files that FirefoxStorage
        /// and ChromeStorage find.
        /// </summary>
        public static void Document_QuickStartFile(IViewManagerService viewManager)
        {
            Linker.Engine.Document.LinkerDocument document;
            IAppFacilitiesService resourceService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

            // Standard document
            string strAvailableFilename = WelmeLio.Core.IO.Extentions.StringExtentions.GetNextAvailableFileName(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My Bookmarks.linker");

            document = Document_NewFile(viewManager, strAvailableFilename).LinkerDocument;
            resourceService.UserSettings.SetValue("Application/LastFileAutoOpen", false);


            // Each import is queued on the same document's AsyncUpdate with useSourcePath true and
            // its own target path under Import, one per source.
            document.AsyncUpdate.StartImportExtractDirect(new string[] {
                    Environment.GetFolderPath(Environment.SpecialFolder.Favorites)
                },
                    strSourceText: null, importSource: Linker.Engine.Exchange.ImportSource.Favorites,
                    targetPath: @"Import\Favorites", useSourcePath: true, actComplete: null);

            // Attempt to import build-in browser favourites
            // Firefox Favourites
            {
                // ToArray materialises the found files once, so the count check and the import use
                // the same list; when nothing is found, that source is skipped.
                string[] arrayFirefoxFavourites = Linker.Storage.FireFox.Persistence.FirefoxStorage.GetLinkFiles().ToArray();
                if (arrayFirefoxFavourites.Length > 0)
                {
                    document.AsyncUpdate.StartImportExtractDirect(arrayFirefoxFavourites,
                        strSourceText: null, importSource: Engine.Exchange.ImportSource.Firefox,
                        targetPath: @"Import\Firefox", useSourcePath: true, actComplete: null);
                }
            }

            // Chrome / Brave / Edge Favourites
            {
                // All three of these sources go through ChromeStorage and differ only in the
                // BrowserClass passed in.
                string[] arrayChromeFavourites = Linker.Storage.Chrome.Persistence.ChromeStorage.GetLinkFiles(Linker.Storage.Chrome.Contract.Constants.BrowserClass.Chrome).ToArray();
                if (arrayChromeFavourites.Length > 0)
                {
                    document.AsyncUpdate.StartImportExtractDirect(arrayChromeFavourites,
                        strSourceText: null, importSource: Engine.Exchange.ImportSource.Chrome,
                        targetPath: @"Import\Chrome", useSourcePath: true, actComplete: null);
                }

                string[] arrayBraveFavourites = Linker.Storage.Chrome.Persistence.ChromeStorage.GetLinkFiles(Linker.Storage.Chrome.Contract.Constants.BrowserClass.Brave).ToArray();
                if (arrayBraveFavourites.Length > 0)
                {
                    document.AsyncUpdate.StartImportExtractDirect(arrayBraveFavourites,
                        strSourceText: null, importSource: Engine.Exchange.ImportSource.Brave,
                        targetPath: @"Import\Brave", useSourcePath: true, actComplete: null);
                }

                string[] arrayEdgeFavourites = Linker.Storage.Chrome.Persistence.ChromeStorage.GetLinkFiles(Linker.Storage.Chrome.Contract.Constants.BrowserClass.Edge).ToArray();
                if (arrayEdgeFavourites.Length > 0)
                {
                    document.AsyncUpdate.StartImportExtractDirect(arrayEdgeFavourites,
                        strSourceText: null, importSource: Engine.Exchange.ImportSource.Edge,
                        targetPath: @"Import\Edge", useSourcePath: true, actComplete: null);
                }
            }
        }

        #endregion

        #region - Window searching

        /// <summary>
        /// Collects the LinkerDocument of every main window whose HaveDocument is true, in
        /// IterateViewModels order, and returns an empty list when none qualify.
        /// </summary>
        public static List<Linker.Engine.Document.LinkerDocument> Document_ListOpen(IViewManagerService viewManager)
        {
            List<Linker.Engine.Document.LinkerDocument> openedDocuments = new List<Engine.Document.LinkerDocument>();

            foreach (WindowViewModel.Main.WindowMainModel toolbox in viewManager.IterateViewModels<Linker.WPFGUI.WindowViewModel.Main.WindowMainModel>())
            {
                if (toolbox.HaveDocument == false)
                    continue;

                openedDocuments.Add(toolbox.LinkerDocument);
            }

            return openedDocuments;
        }

        #endregion
    }
}
