namespace Linker.Engine.AsyncOperation.OnlineCheck.Events
{
    /// <summary>
    /// Linked changed event
    /// </summary>
    public delegate void LinkChangedEventDelegate(LinkCheckManager sender, LinkChangedEventEventArgs args);
}
