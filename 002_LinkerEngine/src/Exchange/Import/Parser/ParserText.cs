/*
 * Base for the import parsers. Each subclass reads one text stream from a source in ParseText and
 * writes the links it finds into the buffer target given at construction. The constructor looks up
 * the application's MIME service once and keeps its type map for subclasses that need it. Close
 * forwards to the target, so sources call it once their import is done.
 */
using System.IO;
using Linker.Engine.Exchange.Import.Common;
using Linker.Engine.Exchange.Import.Interfaces;
using Linker.Engine.Exchange.Import.Source;

using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Location;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEB.Markup.XML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;

namespace Linker.Engine.Exchange.Import.Parser
{
    public abstract class ParserText : IParserText
    {
        private readonly IBufferTarget _parserTarget;
        private readonly MIMETypeFileMap _mimeTypeFileMap;

        protected ParserText(IBufferTarget parserTarget)
        {
            _parserTarget = parserTarget;

            // If no IAppMIMEService is registered, _mimeTypeFileMap stays null and MimeTypes
            // returns null.
            IAppMIMEService mimeService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.FindFirst<IAppMIMEService>();

            if (mimeService != null)
            {
                _mimeTypeFileMap = mimeService.MimeTypes;
            }
        }

        public IBufferTarget Target
        {
            get
            {
                return _parserTarget;
            }
        }

        public MIMETypeFileMap MimeTypes
        {
            get { return _mimeTypeFileMap; }
        }

        public abstract void ParseText(IMonitor monitor, ISourceText srcSupplier, TextReader textReader);

        public void Close()
        {
            _parserTarget.Close();
        }
    }
}
