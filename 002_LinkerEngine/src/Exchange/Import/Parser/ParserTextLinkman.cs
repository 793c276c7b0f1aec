/*
 * Follows the same flow as the Netscape parser, but for a Linkman XML export. It checks the
 * monitor, moves the target to the source's offset path and enters a folder named from the file
 * name's host and path. An XML parser then drives LinkExtractorLinkman, which writes into
 * Target.Links directly, and the folder is exited once parsing returns.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Common;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.XML.Parsing;

namespace Linker.Engine.Exchange.Import.Parser
{
    public class ParserTextLinkman : ParserText
    {
        public ParserTextLinkman(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, System.IO.TextReader textReader)
        {
            XMLParser xmlParser = new XMLParser();
            Url urlLinkMan = new Url(srcSupplier.Name, "http");

            monitor.SetMessageTemplate(srcSupplier.Name);

            if (!monitor.Running)
            {
                return;
            }

            this.Target.MoveTo(srcSupplier.OffsetPath);
            this.Target.Enter(urlLinkMan.HostAndPath());

            LinkExtractorLinkman linkExtractorLinkman = new LinkExtractorLinkman(this.Target.Links);

            xmlParser.ProcessSource(textReader, linkExtractorLinkman, () =>
            {
                return monitor.Running;
            });

            this.Target.Exit();
        }
    }
}
