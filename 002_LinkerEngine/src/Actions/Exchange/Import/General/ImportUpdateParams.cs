using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Collections;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// Used to storage internal information used to exchange data between an updated collection of links and the storage.
    /// </summary>
    internal class ImportUpdateParams
    {
        /// <summary>
        /// Get or set exchange connection to the online data.
        /// </summary>
        public AsyncExchangeUpdate Exchange { get; set; }
        /// <summary>
        /// Collection of links to import.
        /// </summary>
        public ReadOnlySet<LinkEx> LinksSelected { get; set; }
        /// <summary>
        /// Get or set the folder where to store the imported links.
        /// </summary>
        public string DestFolder { get; set; }
        /// <summary>
        /// Get or set the tags to apply to the imported links.
        /// </summary>
        public string DestTags { get; set; }
    }
}
