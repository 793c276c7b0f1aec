namespace Linker.Engine.Actions.Exchange.Import.General
{
    /// <summary>
    /// The import update async action result
    /// </summary>
    public class ImportUpdateResult : Interfaces.IRefreshResult, Interfaces.IMessageResult, Interfaces.IRefreshResultCount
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
