using Linker.Engine.Actions.Exchange.Import.Interface;
using Linker.Engine.Exchange;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// Used to storage internal information used to exchange data using the file system.
    /// </summary>
    internal class ImportExtractParams : IImportSourceParams
    {

        /// <summary>
        /// Gets or sets the source file system path to import links from.
        /// </summary>
        public string[] SourcePaths { get; set; }

        /// <summary>
        /// Gets or sets the source text to import links from.
        /// </summary>
        public string SourceText { get; set; }

        /// <summary>
        /// Gets or sets the type of the import.
        /// </summary>
        public ImportSource ImportSource { get; set; }
    }
}
