/*
 * Scans arbitrary text for URLs and adds each one as a link inside a level named after the source.
 * The lineIsLink flag, false with the one-argument constructor, is passed to TextUrlParser. The
 * monitor's Running state is checked both by the parser's callback and in the loop, so a stop ends
 * the scan early. Exit still runs after a break, matching the earlier Enter.
 */
namespace Linker.Engine.Exchange.Import.Parser
{
    using WelmeLio.Core.Architecture.Interface;
    using System.IO;
    using WelmeLio.Core.Text.Serialisation.Argument;
    using WelmeLio.Core.WEB.Common;
    using WelmeLio.Core.WEB.Text.Parser;
    using Linker.Engine.Exchange.Import.Interfaces;
    using WelmeLio.Core.WEB.Location;

    public class ParserTextString : ParserText
    {

        private readonly bool _lineIsLink;

        public ParserTextString(IBufferTarget parserTarget) : base(parserTarget)
        {
        }
        public ParserTextString(IBufferTarget parserTarget, bool lineIsLink) : base(parserTarget) => _lineIsLink = lineIsLink;

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            TextUrlParser urlParser = new TextUrlParser(_lineIsLink);
            monitor.SetMessageTemplate(srcSupplier.Name);
            Target.MoveTo(srcSupplier.OffsetPath);
            // Enter here pairs with Exit after the loop; links added in between go under this
            // level.
            Target.Enter(srcSupplier.Name);

            foreach (string match in urlParser.ProcessSource( textReader, () => monitor.Running))
            {
                if (!monitor.Running)
                {
                    break;
                }
                Url url = new Url(match, "http");
                Target.AddLink(url);
            }

            Target.Exit();
        }

    }
}
