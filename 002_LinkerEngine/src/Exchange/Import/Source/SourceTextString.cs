/*
 * Feeds an in-memory string to the parser as one document. The document is named by the given
 * name, or "Text" when none is given, and has an empty offset path, so its links land at the
 * target's top level. OnFinishedImport closes the parser and its target after this one string.
 */
using System.IO;

using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Exchange.Import.Source
{
    public class SourceTextString : SourceText
    {
        private readonly string _strDataName;
        private readonly string _strData;

        public SourceTextString(IParserText parserText, string strData)
            : this(parserText, string.Empty, strData)
        {
        }

        public SourceTextString(IParserText parserText, string strDataName, string strData)
            : base(parserText)
        {
            _strDataName = strDataName;
            _strData = strData;
        }

        public override string Name
        {
            get
            {
                if (!string.IsNullOrEmpty(_strDataName))
                {
                    return _strDataName;
                }
                else
                {
                    return "Text";
                }
            }
        }

        public override string OffsetPath
        {
            get
            {
                return base.OffsetPath;
            }
        }

        protected internal override void OnStartImport(IMonitor monitor)
        {
        }

        protected internal override void OnProcess(IMonitor monitor)
        {
            using (StringReader sr = new StringReader(_strData))
            {
                // The HTML, Netscape and Linkman parsers turn Name into the folder entered for
                // these links.
                this.Parser.ParseText(monitor, this, sr);
            }
        }

        protected internal override void OnFinishedImport(IMonitor monitor)
        {
            this.Parser.Close();
        }
    }
}
