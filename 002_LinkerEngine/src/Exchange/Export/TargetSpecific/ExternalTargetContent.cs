/*
 * Renders the stored page content of each link into one formatted HTML document. Start builds a
 * chain of formatter over the storage output, display processor and HTML structure, and opens the
 * document. Each link with content adds a title block and its parsed page, and finish closes the
 * document, then the storage. Start must run first, because the other calls use the chain it
 * creates.
 */
using System;
using Linker.Engine.Exchange.Export.Interfaces;
using Linker.Engine.Exchange.Export.Storage;
using Linker.Engine.Exchange.Export.TargetEx;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Processor;

namespace Linker.Engine.Exchange.Export.TargetSpecific
{
    public class ExternalTargetContent : ExternalTarget
    {
        private PageDisplayProcessor _displayProcessor;
        private HTMLFormatter _formaterFormated;
        private HTMLStructure _structureContent;
        private readonly HTMLParser _htmlReader = new HTMLParser();

        public ExternalTargetContent(LinkStorageText storageText, IExtractSource extraSource)
        : base(storageText, extraSource)
        { }

        protected internal override void OnStartExport()
        {
            _formaterFormated = new HTMLFormatter(Storage.Output);
            _displayProcessor = new PageDisplayProcessor(true, _formaterFormated);
            _structureContent = new HTMLStructure(_displayProcessor);
            _structureContent.OnBegin(_htmlReader);
        }

        protected internal override void OnEnterFolder(string catExport)
        {
        }

        protected internal override void OnExportLink(LinkEx lnkExport)
        {
            // The fallback is fetched from the extract source before GetValue runs, even when the
            // metadata already holds content. Links without content add nothing.
            String pageContent = lnkExport.MetaData.GetValue(MetaID.PageContent, ExtraSource.GetContent(lnkExport.LinkUrl));
            if (!String.IsNullOrEmpty(pageContent))
            {
                _structureContent.AddTitleBlock(_htmlReader, lnkExport.Name);
                // Set per link before parsing so the processor works against this page's address.
                _displayProcessor.BaseAddress = lnkExport.PageURL;
                _htmlReader.ProcessSnippet(pageContent, _structureContent);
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
