/*
 * Writes each exported link straight into link storage through an ImportProcessor instead of
 * collecting it. The extract source builds a LinkEx from each LinkEdit, honouring the tag and note
 * switches, and the processor updates the store one link at a time. Folder calls only pass through
 * to the base.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Target;
using Linker.Engine.Exchange.Import;
using Linker.Engine.Exchange.Model;
using Linker.Storage.Contract.Interface.Storage;
using Linker.Storage.Contract.Model;

namespace Linker.Engine.Exchange.Export.Target
{
    public class InternalTargetDirect : InternalTarget
    {
        private readonly ImportProcessor _importProcessor;

        public InternalTargetDirect(IWebLynxStorage linkerStorage, IExtractSource extractSource) : base(extractSource)
        {
            _importProcessor = new ImportProcessor(linkerStorage, string.Empty, string.Empty);
        }

        /// <summary>
        /// The destination path is parsed once into a folders location and a tags location for the
        /// processor; the other constructor passes empty strings for both.
        /// </summary>
        public InternalTargetDirect(IWebLynxStorage linkerStorage, String destPath, IExtractSource extraSource) : base(extraSource)
        {
            Navigation.LocationParser loc = new Navigation.LocationParser(destPath);
            _importProcessor = new ImportProcessor(linkerStorage, loc.MakeFoldersLocation(), loc.MakeTagsLocation());
        }

        protected internal override void OnStartExport()
        {
            base.OnStartExport();
        }

        protected internal override void OnEnterFolder(Folder folderExport)
        {
            base.OnEnterFolder(folderExport);
        }

        protected internal override void OnExportLink(LinkEdit lnkExport)
        {
            LinkEx linkImport = ExtractSource.GetLinkEx(lnkExport, false, IncludeTags, IncludeNotes);
            _importProcessor.UpdateDataStore(linkImport, false);

            // Keeps the base link count in step with the links written.
            base.OnExportLink(lnkExport);
        }

        protected internal override void OnExitFolder(Folder catExport)
        {
            base.OnExitFolder(catExport);
        }

        protected internal override void OnFinishedExport()
        {
            base.OnFinishedExport();
        }
    }
}
