/*
 * Picks an import parser by file extension and runs it. The whole input is read once into a
 * string, so detection and parsing each get their own reader over the same text. HTML files whose
 * first line carries the Netscape marker go to the Netscape parser; other HTML, .lmd, .url and XML
 * files go to their own parsers. Anything else, including a file with no extension, is scanned as
 * plain text. Each parser is created on first use, reused afterwards and writes to the broker's
 * Target.
 */
namespace Linker.Engine.Exchange.Import.Parser
{
    using WelmeLio.Core.Architecture.Interface;
    using System.IO;
    using Linker.Engine.Exchange.Import.Common;
    using Linker.Engine.Exchange.Import.Interfaces;

    public class ParserTextFileBroker : ParserText
    {
        private ParserTextFavourite _parserFavourite;
        private ParserTextHTML _parserHTML;
        private ParserTextHTMLNetScape _parserHTMLNetScape;
        private ParserTextLinkman _parserLinkman;
        private ParserTextXML _parserXML;
        private ParserTextString _parserText;

        public ParserTextFileBroker(IBufferTarget parserTarget) : base(parserTarget)
        {
        }


        public override void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader)
        {
            string content = textReader.ReadToEnd();
            ParserText processor = GetProcessor(srcSupplier.Name, new StringReader(content));

            if (processor != null)
            {
                processor.ParseText(monitor, srcSupplier, new StringReader(content));
            }
        }
        public ParserText GetProcessor(string filePath, TextReader textReader)
        {
            // Lower-casing makes matching case-insensitive, so "Bookmarks.HTML" matches ".html"; a
            // null extension falls through to the plain text parser.
            switch (Path.GetExtension(filePath)?.ToLower())
            {
                case ".htm":
                case ".html":
                    // This check reads the first line from the given reader; ParseText hands the
                    // chosen parser a fresh reader over the whole text.
                    if (LinkExtractorNetscape.IsNetScapeBookmarksFile(textReader))
                    {
                        return ProcessHTMLNetScape;
                    }
                    return ProcessHTML;

                case ".lmd":
                    return ProcessLinkman;

                case ".url":
                    return ProcessFavourite;

                case ".xml":
                case ".lnkxch":
                    return ProcessXML;
            }

            return ProcessText;
        }

        /// <summary>
        /// Parsers are created lazily, and each shares this broker's Target.
        /// </summary>
        private ParserTextFavourite ProcessFavourite => _parserFavourite ??= new ParserTextFavourite(Target);

        private ParserTextHTML ProcessHTML => _parserHTML ??= new ParserTextHTML(string.Empty, Target);

        private ParserTextHTMLNetScape ProcessHTMLNetScape => _parserHTMLNetScape ??= new ParserTextHTMLNetScape(Target);

        private ParserTextLinkman ProcessLinkman => _parserLinkman ??= new ParserTextLinkman(Target);

        private ParserTextXML ProcessXML => _parserXML ??= new ParserTextXML(Target);

        private ParserTextString ProcessText => _parserText ??= new ParserTextString(Target);

    }
}
