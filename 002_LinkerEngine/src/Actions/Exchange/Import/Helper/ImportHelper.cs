/*
 * Builds the source, parser and target chain that reads links from one import location into a
 * shared LinkExCollection. The caller passes the same collection for every path, and each call
 * wraps it in a new BufferTarget, so links from several sources accumulate in one collection.
 * Non-empty source text takes priority over the import source type. Otherwise the type picks both
 * the parser and the source class.
 */
using Linker.Engine.Actions.Exchange.Import.Interface;
using Linker.Engine.Exchange;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Parser;
using Linker.Engine.Exchange.Import.Source;
using Linker.Engine.Exchange.Import.Target;
using Linker.Engine.Exchange.Model;
using System.IO;

namespace Linker.Engine.Actions.Exchange.Import.Helper
{
    internal static class ImportHelper
    {
        /// <summary>
        /// Create source/target buffer objects
        /// </summary>
        internal static ISource CreateStack(string sourcePath, IImportSourceParams extractParams, LinkExCollection linkCollection)
        {
            // Any non-empty SourceText wins, so ImportSource is ignored for that call, even if it
            // is set to Firefox or a file type.
            if(!string.IsNullOrEmpty(extractParams.SourceText))
                return CreateStack(sourcePath, extractParams.SourceText, linkCollection);
            return CreateStack(sourcePath, extractParams.ImportSource, linkCollection);
        }

        internal static ISource CreateStack(string sourcePath, string sourceText, LinkExCollection linkCollection)
        {
            var bufferTarget = new BufferTarget(linkCollection);
            // Text is always parsed as HTML, and sourcePath is handed to the parser as well as to
            // the source.
            return new SourceTextString(new ParserTextHTML(sourcePath, bufferTarget), sourcePath, sourceText);
        }

        internal static ISource CreateStack(string sourcePath, ImportSource importSource, LinkExCollection linkCollection)
        {
            ISource iSource = null;
            var bufferTarget = new BufferTarget(linkCollection);
            IParserText parserText = null;

            // The first switch only chooses a parser for the sources that read text. Clipboard,
            // Firefox and the Chrome family get no parser and feed the buffer target directly.
            switch (importSource)
            {
                case ImportSource.File:
                case ImportSource.Directory:
                    parserText = new ParserTextFileBroker(bufferTarget);
                    break;
                case ImportSource.Outlook:
                    parserText = new ParserTextString(bufferTarget);
                    break;
                case ImportSource.Favorites:
                    parserText = new ParserTextFavourite(bufferTarget);
                    break;
            }

            // Directory and Favorites share the directory source and differ only in their parser.
            // Chrome, Brave and Edge share one source class. Any type not listed here leaves
            // iSource null, which callers skip.
            switch (importSource)
            {
                case ImportSource.Clipboard:
                    iSource = new SourceDirect(bufferTarget);
                    break;
                case ImportSource.File:
                    if (parserText != null)
                        iSource = new SourceTextFile(parserText, sourcePath);
                    break;
                case ImportSource.Directory:
                case ImportSource.Favorites:
                    if (parserText != null)
                        iSource = new SourceTextDirectory(parserText, sourcePath, true);
                    break;
                case ImportSource.Outlook:
                    if (parserText != null)
                        iSource = new SourceOutlook(parserText, sourcePath, true);
                    break;
                case ImportSource.Firefox:
                    iSource = new SourceFirefox(bufferTarget, sourcePath);
                    break;
                case ImportSource.Chrome:
                case ImportSource.Brave:
                case ImportSource.Edge:
                    iSource = new SourceChrome(bufferTarget, sourcePath);
                    break;
            }
            return iSource;
        }
    }
}
