/*
 * Declares one read-only string property, Path, for implementers to supply.
 */
namespace WelmeLio.Core.IO.SyncStore.Contract.Interface
{
    public interface IEntityLocator
    {
        string Path { get; }
    }
}
