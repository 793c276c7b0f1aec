namespace WelmeLio.Core.Architecture.Logging.Components
{
    /// <summary>
    /// Extra detail a sink adds to each message
    /// </summary>
    public enum AdditionalInfo
    {
        /// <summary>
        /// The method that wrote the message
        /// </summary>
        Method
    }
}
