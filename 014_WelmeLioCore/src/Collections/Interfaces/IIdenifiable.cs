namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>
    /// An item that is identified by a key of type T
    /// </summary>
    public interface IIdenifiable<T>
    {
        /// <summary>
        /// The item's key
        /// </summary>
        T ID { get; }
    }
}
