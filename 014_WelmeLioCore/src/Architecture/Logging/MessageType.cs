namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// Kind of log message, from least to most important
    /// </summary>
    public enum MessageType
    {
        Optional,
        Information,
        Error
    }
}
