using Linker.Engine.AsyncOperation.GUIOperation;
using Linker.Engine.Exchange;
using Linker.Engine.Interfaces;

namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// Used to storage internal information used to exchange data using the file system.
    /// </summary>
    internal class ImportExtractDirectParams : Interface.IImportSourceParams
    {
        /// <summary>
        /// Get or set exchange connection to the online data.
        /// </summary>
        public AsyncExchangeUpdate Exchange { get; set; }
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
        /// <summary>
        /// Get or set the folder where to store the imported links.
        /// </summary>
        public string TargetPath { get; set; }
        /// <summary>
        /// Get or set the option to restore the path of the original link destination.
        /// </summary>
        /// <remarks>This option is useful when exchanging data between different repository.</remarks>
        public bool UseSourcePath { get; set; }
    }

    /// <summary>
    /// The import async action result
    /// </summary>
    public class ImportExtractDirectResult : IRefreshResult, IMessageResult, IRefreshResultCount
    {
        /// <summary>
        /// Gets a result message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }


        /// <summary>
        /// Gets the page elements modified by the update.
        /// </summary>
        /// <value>The elements.</value>
        public Constant.DisplayElements Elements => Constant.DisplayElements.Display;
    }
}
