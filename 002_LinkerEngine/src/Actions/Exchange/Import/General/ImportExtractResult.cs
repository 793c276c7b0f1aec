using Linker.Engine.Exchange.Model;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// The extract async action result
    /// </summary>
    public class ImportExtractResult
    {
        /// <summary>
        /// Gets collection of imported links.
        /// </summary>
        /// <value>
        /// The collection.
        /// </value>
        public LinkExCollection Links { get; set; }
    }
}
