using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Data.Model.Interfaces.StorageList
{
    /// <summary>
    /// An item kept in a list storage, identified by its key
    /// </summary>
    public interface IListItem<TKey> : IIdenifiable<TKey>
    {
    }
}
