/*
 * Bundles what an auto-filer edit session needs: the document, a store, the store entry naming the
 * auto-filer, and the auto-filer loaded from it with undo turned on. Save writes the loaded
 * instance back under the entry's ID, and ScratchText is a string kept only on this object.
 */
using Linker.Engine.AutoFile;
using Linker.Engine.AutoFilerStore.Interface;
using Linker.Engine.Document;
using Linker.Storage.Contract.Model;
using WelmeLio.Core.IO.WPFGUI.Areas.ManageFiles.Model;

namespace Linker.WPFGUI.WindowViewModel.AutoFile.Params
{
    public class AutoFileEditParams
    {
        readonly LinkerDocument _linkerDocument;
        readonly IAutoFileStore _autoFileStore;
        readonly AutoFilerEntry _autoFilerEntry;
        readonly global::Linker.Engine.AutoFile.AutoFiler _autoFiller;

        private string _strScratchText = string.Empty;

        public AutoFileEditParams(LinkerDocument linkerDocument)
        {
            _linkerDocument = linkerDocument;
            // Without a given store, one is built over the document's LinkerStorage, and the entry
            // is obtained by the name "Default" before the auto-filer is loaded by its ID.
            _autoFileStore = new AutoFileStoreStorage(_linkerDocument.LinkerStorage);
            _autoFilerEntry = _autoFileStore.AddAutoFilerName("Default");
            _autoFiller = _autoFileStore.LoadAutoFiler(_autoFilerEntry.ID);
            _autoFiller.UndoEnabled = true;
        }

        public AutoFileEditParams(LinkerDocument linkerDocument, IAutoFileStore autoFileStore, AutoFilerEntry autoFilerEntry)
        {
            _linkerDocument = linkerDocument;
            _autoFileStore = autoFileStore;
            _autoFilerEntry = autoFilerEntry;
            _autoFiller = _autoFileStore.LoadAutoFiler(_autoFilerEntry.ID);
            _autoFiller.UndoEnabled = true;
        }

        public LinkerDocument Document => _linkerDocument;
        public global::Linker.Engine.AutoFile.AutoFiler AutoFiller => _autoFiller;
        public string Name => _autoFilerEntry.Name;

        public string ScratchText
        {
            get => _strScratchText;
            set => _strScratchText = value;
        }

        internal bool Save()
        {
            // Writes the same AutoFiler instance that was loaded, including edits made through
            // AutoFiller, and returns true whenever SaveAutoFiler returns without throwing.
            _autoFileStore.SaveAutoFiler(_autoFilerEntry.ID, _autoFiller);
            return true;
        }
    }
}
