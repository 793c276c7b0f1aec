using Linker.Engine.Exchange;

namespace Linker.Engine.Actions.Exchange.Import.Interface
{
    /// <summary>
    /// Describes where links are imported from.
    /// </summary>
    internal interface IImportSourceParams
    {
        /// <summary>
        /// Gets or sets the source text to import links from.
        /// </summary>
        string SourceText { get; set; }

        /// <summary>
        /// Gets or sets the type of the import.
        /// </summary>
        ImportSource ImportSource { get; set; }
    }
}
