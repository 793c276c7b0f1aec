namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>
    /// An item that carries a display name
    /// </summary>
    public interface INamedItem
    {
        /// <summary>
        /// The item's name
        /// </summary>
        string Name { get; }
    }
}
