/*
 * Base for import sources. Process runs OnStartImport and OnProcess, then OnFinishedImport in a
 * finally block, so the finish step runs even when an earlier step throws and the exception still
 * reaches the caller. Subclasses feed text to Parser, which reads Name and OffsetPath back from
 * the source while parsing.
 */
using Linker.Engine.Exchange.Import.Interfaces;
using WelmeLio.Core.Architecture.Interface;

namespace Linker.Engine.Exchange.Import.Source
{
    public abstract class SourceText : ISourceText
    {
        private readonly IParserText _parserText;

        protected SourceText(IParserText parserText)
        {
            _parserText = parserText;
        }

        public IParserText Parser
        {
            get
            {
                return _parserText;
            }
        }

        /// <summary>
        /// Name and OffsetPath both default to empty; subclasses override them to name the input
        /// and place its links in a folder.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string OffsetPath
        {
            get
            {
                return string.Empty;
            }
        }

        public void Process(IMonitor monitor)
        {
            try
            {
                OnStartImport(monitor);
                OnProcess(monitor);
            }
            finally
            {
                OnFinishedImport(monitor);
            }
        }

        protected internal abstract void OnStartImport(IMonitor monitor);

        protected internal abstract void OnProcess(IMonitor monitor);

        protected internal abstract void OnFinishedImport(IMonitor monitor);
    }
}
