/*
 * Renders each link's note into one formatted HTML document through a chain of formatter, display
 * processor and HTML structure. The chain is created and opened at start and closed at finish,
 * before the storage is closed. Notes are fed through a TextToHTMLSource, not an HTML parser, and
 * start must run before any link.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Helper;
using WelmeLio.Core.WEBEngine.Processor;

namespace Linker.Engine.Exchange.Export.TargetSpecific
{
    public class ExternalTargetNotesHTML : ExternalTarget
    {
        private PageDisplayProcessor _displayProcessor;
        private HTMLFormatter _formatterFormatted;
        private HTMLStructure _structureContent;
        private readonly TextToHTMLSource _htmlReader = new TextToHTMLSource();

        public ExternalTargetNotesHTML(LinkStorageText storageText, IExtractSource extraSource)
        : base(storageText, extraSource)
        { }

        protected internal override void OnStartExport()
        {
            _formatterFormatted = new HTMLFormatter(Storage.Output);
            _displayProcessor = new PageDisplayProcessor(true, _formatterFormatted);
            _structureContent = new HTMLStructure(_displayProcessor);
            _structureContent.OnBegin(_htmlReader);
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            // The fallback note is fetched from the extract source before GetValue runs, even when
            // the metadata already holds a note.
            String pageNote = lnkExport.MetaData.GetValue(MetaID.PageNote, ExtraSource.GetNote(lnkExport.LinkUrl));

            // The title block is written for every link, so a link without a note still shows its
            // name.
            _structureContent.AddTitleBlock(_htmlReader, lnkExport.Name);

            if (!String.IsNullOrEmpty(pageNote))
            {
                _displayProcessor.BaseAddress = lnkExport.PageURL;
                _htmlReader.ProcessSource(pageNote, _structureContent);
            }
        }

        protected internal override void OnExitFolder()
        {
        }

        protected internal override void OnFinishedExport()
        {
            _structureContent.OnEnd(_htmlReader);
            Storage.Close();
        }
    }
}
