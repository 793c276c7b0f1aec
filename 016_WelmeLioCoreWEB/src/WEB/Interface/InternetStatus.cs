namespace WelmeLio.Core.WEB.Interface
{
    /// <summary>
    /// What the traffic monitor knows of the internet connection
    /// </summary>
    public enum InternetStatus
    {
        Unknown = 0,
        Connected,
        Disconnected
    }
}
