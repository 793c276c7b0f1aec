/*
 * Reads a Netscape-style bookmark HTML file and hands its links to the target. After checking the
 * monitor, it moves the target to the source's offset path and enters a folder made from the file
 * name's host and path. The extractor then writes straight into Target.Links while the HTML parser
 * runs, and the folder is exited at the end.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Common;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace Linker.Engine.Exchange.Import.Parser
{
    public class ParserTextHTMLNetScape : ParserText
    {
        public ParserTextHTMLNetScape(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, System.IO.TextReader textReader)
        {
            HTMLParser htmlParser = new HTMLParser();
            Url urlLinkMan = new Url(srcSupplier.Name, "http");

            monitor.SetMessageTemplate(srcSupplier.Name);

            if (!monitor.Running)
            {
                return;
            }

            this.Target.MoveTo(srcSupplier.OffsetPath);
            this.Target.Enter(urlLinkMan.HostAndPath());

            LinkExtractorNetscape linkExtractorNetscape = new LinkExtractorNetscape(this.Target.Links);

            htmlParser.ProcessSource(textReader, linkExtractorNetscape, () =>
            {
                return monitor.Running;
            });

            // Also runs when the parse ended because the monitor stopped running, balancing the
            // Enter above.
            this.Target.Exit();
        }
    }
}
