/*
 * Imports one shortcut file as a single link. The whole text is parsed into name-value entries,
 * with later names overwriting earlier ones. The value named "url" becomes the link, named after
 * the source file without its extension, so "News.url" gives "News".
 */
namespace Linker.Engine.Exchange.Import.Parser
{
    using WelmeLio.Core.Architecture.Interface;
    using System.IO;
    using WelmeLio.Core.Text.Serialisation.Argument;
    using WelmeLio.Core.WEB.Common;
    using Linker.Engine.Exchange.Import.Interfaces;
    using Linker.Engine.Exchange.Model;

    public class ParserTextFavourite : ParserText
    {
        private readonly ParameterHeaderParser _headerParser = new ParameterHeaderParser(ParameterHeaderParser.ExitMode.EndOfInput);

        public ParserTextFavourite(IBufferTarget parserTarget) : base(parserTarget)
        {
        }

        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            ParameterBag paramBag = new ParameterBag();
            monitor.SetMessageTemplate(srcSupplier.Name);
            Target.MoveTo(srcSupplier.OffsetPath);


            foreach (ParameterHeaderParser.Entry entry in _headerParser.ProcessExpression(textReader.ReadToEnd()))
            {
                paramBag[entry.Name] = entry.Value;
            }

            // When AddLink returns null, no name is set.
            LinkEx link = Target.AddLink(new WelmeLio.Core.WEB.Location.Url(paramBag["url"], "http"));

            if (link != null)
            {
                link.Name = Path.GetFileNameWithoutExtension(srcSupplier.Name);
            }
        }
    }
}
