/*
 * Pulls links out of an HTML document with a link extractor that is reused for every document, and
 * files them under a folder named after the document. ParseText resets the extractor and runs the
 * HTML parser with the monitor as its stop check. It touches the target only when parsing finished
 * and links were found: it moves to the source's offset path, enters the document's host and path,
 * adds the links and exits again.
 */
using Linker.Engine.Exchange.Import.Interfaces;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Model;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace Linker.Engine.Exchange.Import.Parser
{
    public class ParserTextHTML : ParserText
    {
        private readonly ResourceExtractorLink _linkProcessor;

        public ParserTextHTML(string strAnchorLocation, IBufferTarget parserTarget)
            : base(parserTarget)
        {
            // MimeTypes may be null here when no MIME service was found at construction.
            _linkProcessor = new ResourceExtractorLink(MimeTypes, true, URLHelper.FilterSpecialLink);
            _linkProcessor.BaseAddress = strAnchorLocation;
        }

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, System.IO.TextReader textReader)
        {
            HTMLParser htmlParser = new HTMLParser();
            Url urlDocument = new Url(srcSupplier.Name, "http");

            monitor.SetMessageTemplate(srcSupplier.Name);

            // The extractor lives as long as the parser, so links from the previous document must
            // be dropped first.
            _linkProcessor.ResetLinks();

            htmlParser.ProcessSource(textReader, new IHTMLProcessor[]{ _linkProcessor }, () =>
            {
                return monitor.Running;
            });

            // A stopped parse leaves the target unchanged, even if some links were already
            // collected.
            if (!monitor.Running)
            {
                return;
            }

            if (!_linkProcessor.HaveLinks)
            {
                return;
            }

            this.Target.MoveTo(srcSupplier.OffsetPath);
            this.Target.Enter(urlDocument.HostAndPath());

            this.Target.AddLinks(_linkProcessor.Links);

            this.Target.Exit();
        }
    }
}
